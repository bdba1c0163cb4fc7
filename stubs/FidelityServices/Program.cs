// Stands in for the outside fidelity services that the client libraries call: it serves them at the
// addresses in appsettings.json, with the data of data.json.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FidelityServices
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the stand-in; the tests pass their own --urls and start it in their process.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            // A key whose value is null, such as a card's missing cluster, is left out of the reply.
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull);
            WebApplication app = builder.Build();

            Data data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            PointsService.Map(app, data);
            WalletService.Map(app, data);
            return app;
        }
    }
}
