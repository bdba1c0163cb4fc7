/*
 * Holds the AssignPoint reply; esito is "KO" on failure, and numeric fields stay 0 when the
 * service omits them.
 */
namespace FidelityEngineManager.PromoShops.Model
{
    public class AssignPointResponse
    {
        public string esito {  get; set; }
        public double saldo_esercente {  get; set; }
        public double saldo_cliente_pre {  get; set; }
        public double saldo_cliente_post {  get; set; }
        public double punti {  get; set; }
    }
}
