using FidelityEngineManager.PromoShops;
using FidelityEngineManager.PromoShops.Model;
using System.Globalization;
using System.Threading.Tasks;
using Xunit;

namespace FidelityClients.Tests
{
    /// <summary>
    /// The points calls through PromoShopManager, against the stand-in and its data.json. Society 1001
    /// and card C0001 are only read; points go to card C0002 from society 1002.
    /// </summary>
    public class PromoShopManagerTests : IClassFixture<StandIn>
    {
        private readonly string _endpoint;

        public PromoShopManagerTests(StandIn standIn)
        {
            _endpoint = standIn.PointsEndpoint;
        }

        [Fact]
        public async Task CardBalanceIsRead()
        {
            GetCustomerPointResponse gold = await PromoShopManager.GetCustomerPoint(_endpoint, "1001", "C0001", "Pwd1001");
            GetCustomerPointResponse plain = await PromoShopManager.GetCustomerPoint(_endpoint, "1001", "C0002", "Pwd1001");

            Assert.Equal("OK", gold.esito);
            Assert.Equal(120.5, gold.saldo_cliente);
            Assert.Equal("GOLD", gold.cluster);
            Assert.Equal("OK", plain.esito);
            Assert.Null(plain.cluster);
        }

        [Fact]
        public async Task PointsForReceiptMoveBothBalances()
        {
            // A till set to a comma-decimal culture still sends and reads amounts and dates as the
            // service writes them.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            double card = (await PromoShopManager.GetCustomerPoint(_endpoint, "1002", "C0002", "Pwd1002")).saldo_cliente;
            double society = (await PromoShopManager.GetSocietyPoint(_endpoint, "1002", "Pwd1002")).saldo;

            // 4.52 from 45.2 relies on society 1002 having percentuale 10 and spesa_minima at most
            // 45.2.
            AssignPointResponse res = await PromoShopManager.AssignPoint(_endpoint, "1002", "C0002", "Pwd1002", 3, 77, 45.2);

            Assert.Equal("OK", res.esito);
            Assert.Equal(4.52, res.punti);
            Assert.Equal(card, res.saldo_cliente_pre);
            Assert.Equal(card + 4.52, res.saldo_cliente_post, 2);
            Assert.Equal(society - 4.52, res.saldo_esercente, 2);
            Assert.Equal(res.saldo_cliente_post, (await PromoShopManager.GetCustomerPoint(_endpoint, "1002", "C0002", "Pwd1002")).saldo_cliente);
        }

        [Fact]
        public async Task MerchantBalanceAndRulesAreRead()
        {
            GetSocietyPointResponse res = await PromoShopManager.GetSocietyPoint(_endpoint, "1001", "Pwd1001");

            Assert.Equal("OK", res.esito);
            Assert.Equal(5000, res.saldo);
            Assert.Equal(100, res.soglia);
            Assert.Equal(5, res.percentuale);
            // This and the following values are society 1001's entries in data.json.
            Assert.Equal(1, res.Base);
            Assert.Equal(1, res.punti);
            Assert.Equal(10, res.spesa_minima);
            Assert.Equal(500, res.max_erogato_giorno);
        }

        [Fact]
        public async Task VoucherIsRedeemedUntilSpent()
        {
            ConsumePointOrGiftCardResponse first = await PromoShopManager.ConsumePointOrGiftCard(_endpoint, "1001", "Pwd1001", "8000000000017", false, 30, 1, 5, "C0001");
            ConsumePointOrGiftCardResponse second = await PromoShopManager.ConsumePointOrGiftCard(_endpoint, "1001", "Pwd1001", "8000000000017", false, 30, 1, 6, null);

            Assert.True(first.esiste && first.scalato);
            Assert.Equal(50, first.residuo_pre);
            Assert.Equal(20, first.residuo_post);
            Assert.Equal(20, second.residuo_pre);
            Assert.Equal(0, second.residuo_post);
        }

        [Fact]
        public async Task UnknownVoucherDoesNotExist()
        {
            ConsumePointOrGiftCardResponse res = await PromoShopManager.ConsumePointOrGiftCard(_endpoint, "1001", "Pwd1001", "123", false, 30, 1, 7, "C0001");

            Assert.Equal("OK", res.esito);
            Assert.False(res.esiste);
        }

        [Fact]
        public async Task EndpointWorksWithAndWithoutTrailingSlash()
        {
            // The fixture's URL has no trailing slash, and both forms must reach the same path.
            Assert.Equal(120.5, (await PromoShopManager.GetCustomerPoint(_endpoint.TrimEnd('/'), "1001", "C0001", "Pwd1001")).saldo_cliente);
            Assert.Equal(120.5, (await PromoShopManager.GetCustomerPoint(_endpoint.TrimEnd('/') + "/", "1001", "C0001", "Pwd1001")).saldo_cliente);
        }

        [Fact]
        public async Task WrongPasswordOrWrongPathEndsInKO()
        {
            // The password is part of the signed text, so a wrong one fails the check.
            Assert.Equal("KO", (await PromoShopManager.GetSocietyPoint(_endpoint, "1001", "wrong")).esito);
            // An unmapped path gives a 404, which still comes back as esito KO instead of an
            // exception.
            Assert.Equal("KO", (await PromoShopManager.GetSocietyPoint(_endpoint + "/nowhere", "1001", "Pwd1001")).esito);
        }
    }
}
