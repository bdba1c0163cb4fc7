// Stands in for the outside wallet service that ArdWalletManager calls with JSON posts over HTTPS.
using System.Security.Cryptography;

namespace FidelityServices
{
    /// <summary>
    /// The four calls of the wallet service. Tokens are random strings kept in memory, each
    /// refresh token with the jwt token issued beside it, until a refresh replaces the pair.
    /// </summary>
    public static class WalletService
    {
        public static void Map(WebApplication app, Data data)
        {
            Dictionary<string, string> tokens = new Dictionary<string, string>();

            app.MapPost("/api/ard/homepage/login", (User body) =>
            {
                lock (data)
                {
                    if (!data.users.Exists(u => u.email == body.email && u.password == body.password))
                        return Error(401, "Unauthorized", "Wrong email or password", "credentials");

                    return Results.Json(new { jwtAccessToken = Issue(tokens), user = new { } });
                }
            });

            app.MapPost("/api/user/users/authToken", (TokenPair body) =>
            {
                lock (data)
                {
                    if (body.refreshToken == null || !tokens.Remove(body.refreshToken))
                        return Error(401, "Unauthorized", "Unknown or replaced refresh token", "refreshToken");

                    return Results.Json(Issue(tokens));
                }
            });

            app.MapPost("/api/wallet/wallets/admin_read", (HttpRequest request, Receipt body) =>
            {
                lock (data)
                {
                    Wallet wallet = data.wallets.Find(w => w.key == body.key);
                    return Check(request, tokens, wallet, body) ?? Results.Json(new { wallet.balance });
                }
            });

            app.MapPost("/api/receipt/receipts/add", (HttpRequest request, Receipt body) =>
            {
                lock (data)
                {
                    Wallet wallet = data.wallets.Find(w => w.key == body.key);
                    IResult error = Check(request, tokens, wallet, body);
                    if (error != null)
                        return error;
                    if (body.total <= 0)
                        return Error(400, "BadRequest", "The total must be above 0", "total");

                    wallet.balance = Math.Round(wallet.balance + body.total, 2);
                    return Results.Json(new { });
                }
            });
        }

        /// <summary>
        /// The error for a call on a wallet without a live jwt token in the Authorization header,
        /// or for an unknown wallet; null when the call may go ahead.
        /// </summary>
        private static IResult Check(HttpRequest request, Dictionary<string, string> tokens, Wallet wallet, Receipt body)
        {
            if (!tokens.ContainsValue(request.Headers.Authorization.ToString()))
                return Error(401, "Unauthorized", "No live token", "Authorization");
            if (wallet == null)
                return Error(404, "NotFound", $"Wallet {body.key} not found", "key");
            return null;
        }

        private static TokenPair Issue(Dictionary<string, string> tokens)
        {
            TokenPair pair = new TokenPair
            {
                jwtToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)),
                refreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32))
            };
            tokens[pair.refreshToken] = pair.jwtToken;
            return pair;
        }

        private static IResult Error(int statusCode, string name, string message, string cause)
        {
            return Results.Json(new { name, message, cause }, statusCode: statusCode);
        }
    }

    public class TokenPair
    {
        public string jwtToken { get; set; }
        public string refreshToken { get; set; }
    }

    public class Receipt
    {
        public string key { get; set; }
        public double total { get; set; }
    }
}
