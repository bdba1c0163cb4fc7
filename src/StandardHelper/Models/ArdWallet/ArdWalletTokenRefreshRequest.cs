namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// Asks for a new token pair with the current refresh token.
    /// </summary>
    public class ArdWalletTokenRefreshRequest : ArdWalletRequest
    {
        public string refreshToken { get; set; }
    }
}
