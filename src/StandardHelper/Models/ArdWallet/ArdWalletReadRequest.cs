namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// Reads the wallet with this key.
    /// </summary>
    public class ArdWalletReadRequest : ArdWalletRequest
    {
        public string key { get; set; }
    }
}
