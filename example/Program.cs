using Common.ExternalFidelity;
using FidelityEngineManager.PromoShops;
using StandardHelper.Models.ArdWallet;
using System;
using System.Diagnostics;
using System.Text.Json;
using System.Threading.Tasks;

namespace Example
{
    /// <summary>
    /// Calls each method of the clients against the stand-in started with
    /// dotnet run --project stubs/FidelityServices, with codes from its data.json.
    /// </summary>
    public class Program
    {
        private const string ENDPOINT = "http://127.0.0.1:5080";
        private const string SOCIETY = "1001", PASSWORD = "Pwd1001", CARD = "C0001";
        private const string WALLETHOST = "localhost:5443", WALLET = "W0001";

        public static async Task Main()
        {
            // The libraries log through Trace; this program sends the log to the console.
            Trace.Listeners.Add(new ConsoleTraceListener());

            Print("GetSocietyPoint", await PromoShopManager.GetSocietyPoint(ENDPOINT, SOCIETY, PASSWORD));
            Print("GetCustomerPoint", await PromoShopManager.GetCustomerPoint(ENDPOINT, SOCIETY, CARD, PASSWORD));
            // The last argument is the receipt amount: with 5 percent, 37.40 gives round(37.40 * 5
            // / 100, 2) = 1.87 points.
            Print("AssignPoint", await PromoShopManager.AssignPoint(ENDPOINT, SOCIETY, CARD, PASSWORD, 1, 42, 37.40));
            // Read again to show the card balance raised by the points just assigned.
            Print("GetCustomerPoint", await PromoShopManager.GetCustomerPoint(ENDPOINT, SOCIETY, CARD, PASSWORD));
            Print("ConsumePointOrGiftCard", await PromoShopManager.ConsumePointOrGiftCard(ENDPOINT, SOCIETY, PASSWORD, "8000000000017", false, 30, 1, 42, CARD));

            ArdWalletManager wallet = ArdWalletManager.Instance(WALLETHOST, "till@shop.example", "Till-Secret-1");
            Print("LoginAsync", await wallet.LoginAsync());
            Print("ReadCode", await wallet.ReadCode(WALLET));
            Print("SendTicket", await wallet.SendTicket(new ArdWalletWriteTicketRequest { key = WALLET, total = 12.30 }));
            // Read again to show the balance raised by the 12.30 receipt.
            Print("ReadCode", await wallet.ReadCode(WALLET));
            Print("RefreshTokenAsync", await wallet.RefreshTokenAsync());
        }

        private static void Print(string call, object response)
        {
            // The value is typed as object, so the serializer writes the properties of its runtime
            // type.
            Console.WriteLine(call + ": " + JsonSerializer.Serialize(response));
        }
    }
}
