namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// The logged-in user, kept by the manager after a login.
    /// </summary>
    public class ArdWalletUser
    {
    }
}
