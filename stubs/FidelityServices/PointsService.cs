// Stands in for the outside points service that PromoShopManager calls over HTTP GET.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace FidelityServices
{
    /// <summary>
    /// The four calls of the points service. Codes are looked up without regard to case, and the
    /// signature is checked with the stored codes.
    /// </summary>
    public static class PointsService
    {
        private static readonly IResult KO = Results.Json(new { esito = "KO" });

        public static void Map(WebApplication app, Data data)
        {
            app.MapGet("/saldo_punti", (string az, string card, string sec) =>
            {
                lock (data)
                {
                    Society society = data.societies.Find(s => Same(s.code, az));
                    Card c = data.cards.Find(x => Same(x.code, card));
                    if (c == null || !Signed(sec, society, "", "", c.code))
                        return KO;

                    return Results.Json(new { esito = "OK", saldo_cliente = c.saldo, c.cluster });
                }
            });

            app.MapGet("/check_saldo_azienda", (string az, string sec) =>
            {
                lock (data)
                {
                    Society s = data.societies.Find(x => Same(x.code, az));
                    if (!Signed(sec, s, "", "", ""))
                        return KO;

                    return Results.Json(new { esito = "OK", s.saldo, s.soglia, s.percentuale, s.@base, s.punti, s.spesa_minima, max_erogto_giorno = s.max_erogato_giorno });
                }
            });

            app.MapGet("/punti", (string az, string card, string importo, string sec) =>
            {
                lock (data)
                {
                    Society society = data.societies.Find(s => Same(s.code, az));
                    Card c = data.cards.Find(x => Same(x.code, card));
                    if (c == null || !Signed(sec, society, "", "", c.code))
                        return KO;

                    double amount = double.Parse(importo, CultureInfo.InvariantCulture);
                    double punti = amount >= society.spesa_minima ? Math.Round(amount * society.percentuale / 100, 2) : 0;
                    double pre = c.saldo;
                    society.saldo = Math.Round(society.saldo - punti, 2);
                    c.saldo = Math.Round(pre + punti, 2);
                    return Results.Json(new { esito = "OK", saldo_esercente = society.saldo, saldo_cliente_pre = pre, punti, saldo_cliente_post = c.saldo });
                }
            });

            app.MapGet("/buoni", (string id_azienda, string ean, string test, string importo, string sec) =>
            {
                lock (data)
                {
                    Society society = data.societies.Find(s => Same(s.code, id_azienda));
                    Voucher voucher = data.vouchers.Find(v => Same(v.ean, ean));
                    if (!Signed(sec, society, voucher?.ean ?? ean, test, ""))
                        return KO;
                    if (voucher == null)
                        return Results.Json(new { esito = "OK", esiste = 0 });

                    double amount = double.Parse(importo, CultureInfo.InvariantCulture);
                    double pre = voucher.residuo;
                    bool scalato = amount >= voucher.spesa_minima && test == "0";
                    if (scalato)
                        voucher.residuo = Math.Round(pre - Math.Min(amount, pre), 2);

                    return Results.Json(new { esito = "OK", esiste = 1, residuo_pre = pre, scalato = scalato ? 1 : 0, residuo_post = voucher.residuo, voucher.spesa_minima });
                }
            });
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when sec is the MD5 of the text that the client signs: society code, gift card,
        /// today's date as dd/MM/yyyy, test flag, password and card. An unknown society is never signed.
        /// </summary>
        private static bool Signed(string sec, Society society, string giftCard, string test, string card)
        {
            if (society == null)
                return false;

            string text = society.code + giftCard + DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + test + society.password + card;
            return Same(sec, Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(text))));
        }
    }
}
