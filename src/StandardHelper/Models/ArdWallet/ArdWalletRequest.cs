using Newtonsoft.Json;
using StandardHelper.Models.ArdWallet.Interfaces;

namespace StandardHelper.Models.ArdWallet
{
    /// <summary>
    /// Base of the wallet requests; the Uri stays out of the body.
    /// </summary>
    public class ArdWalletRequest : IArdWalletRequest
    {
        [JsonIgnore]
        public string Uri { get; set; }
    }
}
