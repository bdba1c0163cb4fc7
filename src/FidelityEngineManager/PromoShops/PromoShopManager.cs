/*
 * Calls a points and gift-card web service with signed GET requests and maps its JSON replies onto
 * the response models. Each public method builds a query string on the endpoint, adds a sec
 * parameter from getMd5, fetches the body through sendRequest, then reads esito as required and
 * copies any other known fields that are present. Any failure, whether in signing, HTTP, parsing
 * or a missing esito, is logged and returned as a response whose esito is "KO", with every other
 * field at its default. The class keeps no state between calls.
 */
using FidelityEngineManager.PromoShops.Model;
using System;
using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace FidelityEngineManager.PromoShops
{
	public static class PromoShopManager
    {
        /// <summary>
        /// Reads a card's point balance and cluster. The endpoint gets a trailing slash only if it
        /// lacks one, so both forms give the same URI. Query values are appended as given, without
        /// escaping, so they must already be valid in a URL.
        /// </summary>
        public static async Task<GetCustomerPointResponse> GetCustomerPoint(string endpoint, string societyCode, string card, string password)
        {
            try
            {
                string uri = (endpoint.EndsWith("/") ? endpoint : endpoint + "/") + "saldo_punti";
                uri += "?ver=2.4";
                uri += "&az=" + societyCode;
                uri += "&card=" + card;
                // The customer signature covers society code, card and password, with empty test
                // and gift-card parts.
                uri += "&sec=" + getMd5(societyCode, card, password, "", "");

                string res = await sendRequest(uri);

                JsonDocument jsonDoc = JsonDocument.Parse(res);
                JsonElement root = jsonDoc.RootElement;

                // GetProperty throws when esito is missing, which sends the call to the catch and
                // yields KO.
                GetCustomerPointResponse getCustomerPointResponse = new GetCustomerPointResponse
                {
                    esito = root.GetProperty("esito").ToString().Trim()
                };

                // Optional fields stay 0 or null when absent. ToString gives the raw text of a
                // number and the content of a string, so both 12.5 and "12.5" parse. The invariant
                // culture keeps the dot as the decimal separator regardless of the machine's
                // locale.
                if (root.TryGetProperty("saldo_cliente", out JsonElement saldo_cliente))
                {
                    getCustomerPointResponse.saldo_cliente = double.Parse(saldo_cliente.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("cluster", out JsonElement cluster))
                {
                    getCustomerPointResponse.cluster = cluster.ToString().Trim();
                }

                return getCustomerPointResponse;
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000, "GetCustomerPoint");
                return new GetCustomerPointResponse
                { esito = "KO" };
            }
        }

        /// <summary>
        /// Reports a receipt of total on register cash with receipt number nTicket so the service
        /// can award points. It returns the merchant balance, the customer balances before and
        /// after, and the points granted.
        /// </summary>
        public static async Task<AssignPointResponse> AssignPoint(string endpoint, string societyCode, string card, string password, int cash, int nTicket, double total)
        {
            try
            {
                // One timestamp is taken so that the date and time parts come from the same
                // instant.
                DateTime d = DateTime.Now;

                string uri = (endpoint.EndsWith("/") ? endpoint : endpoint + "/") + "punti";
                uri += "?ver=3.2";
                uri += "&az=" + societyCode;
                uri += "&card=" + card;
                // Sent in local time as yyyy-MM-dd%20HH:mm:ss, where %20 is the escaped space
                // between date and time.
                uri += "&data_ora=" + d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "%20" + d.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                uri += $"&cassa={cash}";
                uri += $"&scontrino={nTicket}";
                // The amount is rounded to two decimals and always written with two, so 12.3
                // becomes 12.30 and 7 becomes 7.00.
                uri += "&importo=" + Math.Round(total, 2).ToString("0.00", CultureInfo.InvariantCulture);
                // The signature does not include the timestamp, register, receipt or amount; it
                // covers only society code, card and password.
                uri += "&sec=" + getMd5(societyCode, card, password, "", "");

                string res = await sendRequest(uri);

                JsonDocument jsonDoc = JsonDocument.Parse(res);
                JsonElement root = jsonDoc.RootElement;

                AssignPointResponse assignPointResponse = new AssignPointResponse
                {
                    esito = root.GetProperty("esito").ToString().Trim()
                };

                if (root.TryGetProperty("saldo_esercente", out JsonElement saldo_esercente))
                {
                    assignPointResponse.saldo_esercente = double.Parse(saldo_esercente.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("saldo_cliente_pre", out JsonElement saldo_cliente_pre))
                {
                    assignPointResponse.saldo_cliente_pre = double.Parse(saldo_cliente_pre.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("punti", out JsonElement punti))
                {
                    assignPointResponse.punti = double.Parse(punti.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("saldo_cliente_post", out JsonElement saldo_cliente_post))
                {
                    assignPointResponse.saldo_cliente_post = double.Parse(saldo_cliente_post.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                return assignPointResponse;
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000, "AssignPoint");
                return new AssignPointResponse
                { esito = "KO" };
            }
        }

        /// <summary>
        /// Reads the society's balance and its point rules. The signature is built with an empty
        /// card, so it depends only on society code, password and date.
        /// </summary>
        public static async Task<GetSocietyPointResponse> GetSocietyPoint(string endpoint, string societyCode, string password)
        {
            try
            {
                string uri = (endpoint.EndsWith("/") ? endpoint : endpoint + "/") + "check_saldo_azienda";
                uri += "?ver=2.1";
                uri += "&az=" + societyCode;
                uri += "&sec=" + getMd5(societyCode, "", password, "", "");

                string res = await sendRequest(uri);

                JsonDocument jsonDoc = JsonDocument.Parse(res);
                JsonElement root = jsonDoc.RootElement;

                GetSocietyPointResponse getSocietyPointResponse = new GetSocietyPointResponse
                {
                    esito = root.GetProperty("esito").ToString().Trim()
                };

                if (root.TryGetProperty("saldo", out JsonElement saldo))
                {
                    getSocietyPointResponse.saldo = double.Parse(saldo.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("soglia", out JsonElement soglia))
                {
                    getSocietyPointResponse.soglia = double.Parse(soglia.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("percentuale", out JsonElement percentuale))
                {
                    getSocietyPointResponse.percentuale = double.Parse(percentuale.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                // The JSON property base is stored in Base.
                if (root.TryGetProperty("base", out JsonElement base_))
                {
                    getSocietyPointResponse.Base = double.Parse(base_.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("punti", out JsonElement punti))
                {
                    getSocietyPointResponse.punti = double.Parse(punti.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("spesa_minima", out JsonElement spesa_minima))
                {
                    getSocietyPointResponse.spesa_minima = double.Parse(spesa_minima.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("max_erogto_giorno", out JsonElement max_erogto_giorno))
                {
                    getSocietyPointResponse.max_erogato_giorno = double.Parse(max_erogto_giorno.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                return getSocietyPointResponse;
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000, "GetSocietyPoint");
                return new GetSocietyPointResponse
                { esito = "KO" };
            }        
        }

        /// <summary>
        /// Checks or spends the gift card or voucher giftCard against total. test is sent as 1 or 0
        /// and is also signed, so the same call with a different test flag carries a different sec.
        /// </summary>
        public static async Task<ConsumePointOrGiftCardResponse> ConsumePointOrGiftCard(string endpoint, string societyCode, string password, string giftCard, bool test, double total, int cashNo, int ticketNo, string card)
        {
            try
            {
                // A null or empty loyalty card is sent as 0.
                if(string.IsNullOrEmpty(card))
                    card = "0";

                string testChar = test ? "1" : "0";

                string uri = (endpoint.EndsWith("/") ? endpoint : endpoint + "/") + "buoni";
                // This service identifies the society by id_azienda instead of az and carries no
                // ver parameter.
                uri += "?id_azienda=" + societyCode;
                uri += "&ean=" + giftCard;
                uri += "&test=" + testChar;
                uri += "&importo=" + Math.Round(total, 2).ToString("0.00", CultureInfo.InvariantCulture);
                uri += $"&cassa={cashNo}";
                uri += $"&scontrino={ticketNo}";
                uri += "&ean_fidelity=" + card;
                // Here the gift card and test flag enter the signature, and the loyalty card does
                // not.
                uri += "&sec=" + getMd5(societyCode, "", password, testChar, giftCard);

                string res = await sendRequest(uri);

                JsonDocument jsonDoc = JsonDocument.Parse(res);
                JsonElement root = jsonDoc.RootElement;

                ConsumePointOrGiftCardResponse consumePointOrGiftCardResponse = new ConsumePointOrGiftCardResponse
                {
                    esito = root.GetProperty("esito").ToString().Trim()
                };

                if (root.TryGetProperty("esiste", out JsonElement esiste))
                {
                    // esiste and scalato are true only for the exact text 1; any other value, such
                    // as true, gives false.
                    consumePointOrGiftCardResponse.esiste = esiste.ToString().Trim() == "1";
                }

                if (root.TryGetProperty("residuo_pre", out JsonElement residuo_pre))
                {
                    consumePointOrGiftCardResponse.residuo_pre = double.Parse(residuo_pre.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("residuo_post", out JsonElement residuo_post))
                {
                    consumePointOrGiftCardResponse.residuo_post = double.Parse(residuo_post.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                if (root.TryGetProperty("scalato", out JsonElement scalato))
                {
                    consumePointOrGiftCardResponse.scalato = scalato.ToString().Trim() == "1";
                }

                if (root.TryGetProperty("spesa_minima", out JsonElement spesa_minima))
                {
                    consumePointOrGiftCardResponse.spesa_minima = double.Parse(spesa_minima.ToString().Trim(), CultureInfo.InvariantCulture);
                }

                return consumePointOrGiftCardResponse;
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000, "ConsumePointOrGiftCard");
                return new ConsumePointOrGiftCardResponse
                { esito = "KO" };
            }
        }

        /// <summary>
        /// Builds the sec parameter by concatenating society code, gift card, today's local date as
        /// dd/MM/yyyy, test flag, password and card, in that order, and returning the MD5 of the
        /// ASCII bytes. For society A1, card 77, password p and empty test and gift card, the
        /// hashed text is A1, then the date, then p, then 77. Because the date is part of the
        /// input, the same arguments sign differently on each calendar day.
        /// </summary>
        private static string getMd5(string societyCode, string card, string password, string test, string giftCard)
        {
            try
            {
                string source = societyCode + giftCard + DateTime.Now.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + test + password + card;
                using (MD5 md5 = MD5.Create())
                {
                    // ASCII encoding turns any non-ASCII character into ?, so two inputs that
                    // differ only in such characters get the same signature.
                    byte[] data = Encoding.ASCII.GetBytes(source);
                    byte[] hashData = md5.ComputeHash(data);

                    StringBuilder hash = new StringBuilder();
                    for (int i = 0; i < hashData.Length; i++)
                    {
                        // X2 writes each byte as two uppercase hex digits, so the 16 hash bytes
                        // give 32 characters.
                        hash.Append(hashData[i].ToString("X2"));

                    }
                    return hash.ToString();
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000, "getMd5");
                // Logs and rethrows; the calling method's catch then logs again and returns KO.
                throw ex;
            }
        }

        /// <summary>
        /// Sends a GET and returns the body as text. EnsureSuccessStatusCode throws for any status
        /// outside 200 to 299, so error bodies are not parsed.
        /// </summary>
        private static async Task<string> sendRequest(string uri)
        {
            try
            {
                // A new HttpClient is created for each request.
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000, "sendRequest");
                throw ex;
            }
        }
    }
}
