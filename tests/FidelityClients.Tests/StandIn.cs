using FidelityServices;
using Microsoft.AspNetCore.Builder;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace FidelityClients.Tests
{
    /// <summary>
    /// Starts the stand-in of stubs/FidelityServices in the test process on free loopback ports,
    /// with a fresh copy of its data.
    /// </summary>
    public class StandIn : IAsyncLifetime
    {
        private WebApplication _app;

        public string PointsEndpoint { get; private set; }

        /// <summary>
        /// The wallet's host, by the name localhost that the development certificate carries.
        /// </summary>
        public string WalletHost { get; private set; }

        public async Task InitializeAsync()
        {
            _app = Program.Build(new[] { "--urls", "http://127.0.0.1:0;https://127.0.0.1:0" });
            await _app.StartAsync();
            PointsEndpoint = _app.Urls.First(u => u.StartsWith("http:"));
            WalletHost = "localhost:" + new Uri(_app.Urls.First(u => u.StartsWith("https:"))).Port;
        }

        public async Task DisposeAsync()
        {
            await _app.DisposeAsync();
        }
    }
}
