using StandardHelper.Models.ArdWallet.Interfaces;
using System;

namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// Base of the wallet responses. The constructor that takes an exception builds the error
    /// response that the manager returns instead of throwing.
    /// </summary>
    public class ArdWalletResponse : IArdWalletResponse
    {
        public int statusCode { get; set; }
        public string name { get; set; }
        public string message { get; set; }
        public string cause { get; set; }

        public ArdWalletResponse()
        {
        }

        public ArdWalletResponse(Exception ex)
        {
            name = ex.GetType().Name;
            message = ex.Message;
        }
    }
}
