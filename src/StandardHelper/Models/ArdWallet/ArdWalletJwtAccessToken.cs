namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// The token sent with every call and the one that renews it.
    /// </summary>
    public class ArdWalletJwtAccessToken
    {
        public string jwtToken { get; set; }
        public string refreshToken { get; set; }
    }
}
