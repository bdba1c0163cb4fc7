namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// A receipt for the wallet with this key, for the amount in total.
    /// </summary>
    public class ArdWalletWriteTicketRequest : ArdWalletRequest
    {
        public string key { get; set; }
        public double total { get; set; }
    }
}
