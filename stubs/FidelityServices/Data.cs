// Stands in for the outside fidelity services: the data that they keep, read from data.json at start
// and changed in memory as calls come in.
namespace FidelityServices
{
    public class Data
    {
        public List<Society> societies { get; set; }
        public List<Card> cards { get; set; }
        public List<Voucher> vouchers { get; set; }
        public List<User> users { get; set; }
        public List<Wallet> wallets { get; set; }
    }

    public class Society
    {
        public string code { get; set; }
        public string password { get; set; }
        public double saldo { get; set; }
        public double soglia { get; set; }
        public double percentuale { get; set; }
        public double @base { get; set; }
        public double punti { get; set; }
        public double spesa_minima { get; set; }
        public double max_erogato_giorno { get; set; }
    }

    public class Card
    {
        public string code { get; set; }
        public double saldo { get; set; }
        public string cluster { get; set; }
    }

    public class Voucher
    {
        public string ean { get; set; }
        public double residuo { get; set; }
        public double spesa_minima { get; set; }
    }

    public class User
    {
        public string email { get; set; }
        public string password { get; set; }
    }

    public class Wallet
    {
        public string key { get; set; }
        public double balance { get; set; }
    }
}
