/*
 * Holds the ConsumePointOrGiftCard reply; esiste and scalato are true only when the service sends
 * 1, and absent numbers stay 0.
 */
namespace FidelityEngineManager.PromoShops.Model
{
    public class ConsumePointOrGiftCardResponse
    {
        public string esito { get; set; }
        public bool esiste { get; set; }
        public double residuo_pre { get; set; }
        public double residuo_post { get; set; }
        public bool scalato { get; set; }
        public double spesa_minima { get; set; }
    }
}
