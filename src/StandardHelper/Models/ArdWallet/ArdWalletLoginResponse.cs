using System;

namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// Login reply: the tokens and the user.
    /// </summary>
    public class ArdWalletLoginResponse : ArdWalletResponse
    {
        public ArdWalletJwtAccessToken jwtAccessToken { get; set; }
        public ArdWalletUser user { get; set; }

        public ArdWalletLoginResponse()
        {
        }

        public ArdWalletLoginResponse(Exception ex) : base(ex)
        {
        }
    }
}
