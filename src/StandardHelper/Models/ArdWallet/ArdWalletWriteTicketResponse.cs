using System;

namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// Receipt reply; it carries nothing beyond the status.
    /// </summary>
    public class ArdWalletWriteTicketResponse : ArdWalletResponse
    {
        public ArdWalletWriteTicketResponse()
        {
        }

        public ArdWalletWriteTicketResponse(Exception ex) : base(ex)
        {
        }
    }
}
