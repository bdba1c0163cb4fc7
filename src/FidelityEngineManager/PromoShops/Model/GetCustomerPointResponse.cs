/*
 * Holds the GetCustomerPoint reply; cluster stays null when absent.
 */
namespace FidelityEngineManager.PromoShops.Model
{
    public class GetCustomerPointResponse
    {
        public string esito { get; set; }
        public double saldo_cliente { get; set; }
        public string cluster {  get; set; }
    }
}
