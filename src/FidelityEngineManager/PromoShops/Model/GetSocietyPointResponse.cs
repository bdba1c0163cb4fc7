/*
 * Holds the GetSocietyPoint reply; Base is filled from the JSON property base, and any field the
 * service omits stays 0.
 */
namespace FidelityEngineManager.PromoShops.Model
{
    public class GetSocietyPointResponse
    {
        public string esito {  get; set; }
        public double saldo { get; set; }
        public double soglia { get; set; }
        public double percentuale { get; set; }
        public double punti { get; set; }
        public double spesa_minima { get; set; }
        public double max_erogato_giorno { get; set; }
        public double Base { get; set; }
    }
}
