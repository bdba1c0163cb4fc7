/*
 * Carries a wallet's balance from a read, or, when built from an exception, the failure's type
 * name and message.
 */
using System;

namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// Read reply: the wallet's balance.
    /// </summary>
    public class ArdWalletReadResponse : ArdWalletResponse
    {
        public double balance { get; set; }

        public ArdWalletReadResponse()
        {
        }

        public ArdWalletReadResponse(Exception ex) : base(ex)
        {
        }
    }
}
