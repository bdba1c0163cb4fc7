namespace StandardHelper.Models.ArdWallet.Interfaces
{
    /// <summary>
    /// A request to the wallet service; Uri is the format string that the host is put into.
    /// </summary>
    public interface IArdWalletRequest
    {
        string Uri { get; set; }
    }
}
