using Common.ExternalFidelity;
using StandardHelper.Models.ArdWallet;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace FidelityClients.Tests
{
    /// <summary>
    /// The wallet calls through ArdWalletManager, against the stand-in and its data.json. Instance is
    /// created once a process, so every wallet test is in this class. W0001 is only read; receipts
    /// go to W0002.
    /// </summary>
    public class ArdWalletManagerTests : IClassFixture<StandIn>
    {
        private const string PASSWORD = "Till-Secret-1";
        private readonly ArdWalletManager _wallet;

        public ArdWalletManagerTests(StandIn standIn)
        {
            _wallet = ArdWalletManager.Instance(standIn.WalletHost, "till@shop.example", PASSWORD);
        }

        [Fact]
        public async Task LoginReturnsTokens()
        {
            ArdWalletLoginResponse res = await _wallet.LoginAsync();

            Assert.Equal(200, res.statusCode);
            Assert.NotEmpty(res.jwtAccessToken.jwtToken);
            Assert.NotEmpty(res.jwtAccessToken.refreshToken);
        }

        [Fact]
        public async Task RefreshReturnsNewPairThatReadsWorkWith()
        {
            // The refresh updates the login's token object in place, so its tokens are kept first.
            ArdWalletJwtAccessToken login = (await _wallet.LoginAsync()).jwtAccessToken;
            string jwtToken = login.jwtToken, refreshToken = login.refreshToken;
            ArdWalletTokenRefreshResponse res = await _wallet.RefreshTokenAsync();

            Assert.Equal(200, res.statusCode);
            Assert.NotEqual(jwtToken, res.jwtToken);
            Assert.NotEqual(refreshToken, res.refreshToken);
            Assert.Equal(200, (await _wallet.ReadCode("W0001")).statusCode);
        }

        [Fact]
        public async Task ReadReturnsBalance()
        {
            ArdWalletReadResponse res = await _wallet.ReadCode("W0001");

            Assert.Equal(200, res.statusCode);
            // 25 is W0001's balance in data.json, which no test changes.
            Assert.Equal(25, res.balance);
        }

        [Fact]
        public async Task SentReceiptRaisesBalance()
        {
            double before = (await _wallet.ReadCode("W0002")).balance;

            ArdWalletWriteTicketResponse res = await _wallet.SendTicket(new ArdWalletWriteTicketRequest { key = "W0002", total = 12.3 });

            Assert.Equal(200, res.statusCode);
            Assert.Equal(before + 12.3, (await _wallet.ReadCode("W0002")).balance, 2);
        }

        [Fact]
        public async Task UnknownKeyGivesErrorResponse()
        {
            ArdWalletReadResponse res = await _wallet.ReadCode("W9999");

            Assert.Contains("Status: 404", res.message);
            Assert.Contains("Wallet W9999 not found", res.message);
        }

        [Fact]
        public async Task LogMasksLoginAndRefreshBodiesOnly()
        {
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            // Trace listeners are global, so this one exists only during the test and is removed
            // in finally, before other tests write to Trace.
            Trace.Listeners.Add(listener);
            try
            {
                string loginToken = (await _wallet.LoginAsync()).jwtAccessToken.refreshToken;
                ArdWalletTokenRefreshResponse refresh = await _wallet.RefreshTokenAsync();
                await _wallet.ReadCode("W0001");
                // Pushes anything the listener still holds into the StringWriter before it is
                // read.
                Trace.Flush();

                // Removing carriage returns lets the expected text, written with bare newlines,
                // match on any platform.
                string text = log.ToString().Replace("\r", "");
                Assert.Contains("ArdWalletLoginRequest => Status:OK REQUEST: \n ***\nRESPONSE: \n ***", text);
                Assert.Contains("ArdWalletTokenRefreshRequest => Status:OK REQUEST: \n ***\nRESPONSE: \n ***", text);
                // The read body is logged as is, so masking is limited to login and refresh.
                Assert.Contains("{\"key\":\"W0001\"}", text);
                Assert.DoesNotContain(PASSWORD, text);
                Assert.DoesNotContain(loginToken, text);
                Assert.DoesNotContain(refresh.jwtToken, text);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }
    }
}
