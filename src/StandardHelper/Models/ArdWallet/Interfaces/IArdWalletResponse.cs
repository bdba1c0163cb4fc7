namespace StandardHelper.Models.ArdWallet.Interfaces
{
    /// <summary>
    /// A reply of the wallet service: the HTTP status and, for an error, its name, message and cause.
    /// </summary>
    public interface IArdWalletResponse
    {
        int statusCode { get; set; }
        string name { get; set; }
        string message { get; set; }
        string cause { get; set; }
    }
}
