namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// Login with the user's credentials.
    /// </summary>
    public class ArdWalletLoginRequest : ArdWalletRequest
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
