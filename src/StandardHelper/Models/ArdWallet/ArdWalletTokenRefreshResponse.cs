using System;

namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// Refresh reply: the new token pair, which replaces the old one.
    /// </summary>
    public class ArdWalletTokenRefreshResponse : ArdWalletResponse
    {
        public string jwtToken { get; set; }
        public string refreshToken { get; set; }

        public ArdWalletTokenRefreshResponse()
        {
        }

        public ArdWalletTokenRefreshResponse(Exception ex) : base(ex)
        {
        }
    }
}
