/*
 * Wraps a JSON-over-HTTPS wallet service behind one process-wide instance that logs in, keeps a
 * JWT and reuses it for wallet reads and receipt writes. ReadCode and SendTicket log in on first
 * use and refresh the token once it is older than their own age limit. They then post through
 * PostAsync, which fills the host into each request's URI template, attaches the token and turns
 * non-200 replies into exceptions. The token, user and last-token time are shared instance state,
 * changed only by LoginAsync and RefreshTokenAsync. The public methods do not throw: failures come
 * back as response objects built from the exception.
 */
using Common.Helper;
using Newtonsoft.Json;
using StandardHelper.Models.ArdWallet;
using StandardHelper.Models.ArdWallet.Interfaces;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Common.ExternalFidelity
{
    public class ArdWalletManager
    {
        /// <summary>
        /// Created once by Instance; the host and credentials passed on the first call are kept,
        /// and the arguments of later calls are ignored.
        /// </summary>
        private static ArdWalletManager _instance;
        /// <summary>
        /// Guards only the creation of _instance, not the token state.
        /// </summary>
        private static readonly object _syncRoot = new object();
        /// <summary>
        /// Each URI is a template whose {0} is replaced with _host by PostAsync.
        /// </summary>
        private const string LOGINURI = "https://{0}/api/ard/homepage/login";
        private const string REFRESHTOKENURI = "https://{0}/api/user/users/authToken";
        private const string READWALLETURI = "https://{0}/api/wallet/wallets/admin_read";
        private const string WRITETICKETURI = "https://{0}/api/receipt/receipts/add";
        private readonly string _host, _username, _password;
        /// <summary>
        /// Null until the first successful login; RefreshTokenAsync updates its two tokens in
        /// place.
        /// </summary>
        private ArdWalletJwtAccessToken _jwtAccessToken;
        private ArdWalletUser _user;
        
        /// <summary>
        /// Local time of the last successful login or refresh; null means no login has succeeded
        /// yet.
        /// </summary>
        private DateTime? _lastToken;
        public static ArdWalletManager Instance(string host, string username, string password)
        {
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    // Checked again inside the lock so that two threads racing past the outer
                    // check create only one instance.
                    if (_instance == null)
                    {
                        _instance = new ArdWalletManager(host, username, password);
                    }
                }
            }
            return _instance;
        }
        private ArdWalletManager(string host, string username, string password) 
        {
            _host = host;
            _username = username;
            _password = password;
        }

        /// <summary>
        /// Serializes the request to JSON, posts it to its formatted URI, logs the exchange and
        /// deserializes the body into T. The body is deserialized before the status check so that
        /// the service's name, message and cause fields can go into the exception text; any status
        /// other than 200, including other 2xx codes, throws HttpRequestException.
        /// </summary>
        private async Task<T> PostAsync<T, U>(U request) where T : IArdWalletResponse where U : IArdWalletRequest
        {
            using(HttpClient httpClient = new HttpClient())
            {
                string uri = string.Format(request.Uri, _host);
                var jsonRequest = JsonConvert.SerializeObject(request);
                var content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

                // set the bearer token header if it exists
                if (_jwtAccessToken?.jwtToken != null)
                    httpClient.DefaultRequestHeaders.Add("Authorization", _jwtAccessToken.jwtToken);

                HttpResponseMessage response = await httpClient.PostAsync(uri, content);
                string res = await response.Content.ReadAsStringAsync();

                // Login and refresh bodies carry the password or tokens, so both the request and
                // the response are replaced by *** in the log.
                bool hasCredentials = request is ArdWalletLoginRequest || request is ArdWalletTokenRefreshRequest;
                string loggedRequest = hasCredentials ? "***" : jsonRequest;
                string loggedResponse = hasCredentials ? "***" : res;

                Logger.DebugInfo($"SEND ARD Fidelity {request.GetType().Name} => Status:{response.StatusCode} "
                          + "REQUEST: " + Environment.NewLine + $" {loggedRequest}" + Environment.NewLine
                          + "RESPONSE: " + Environment.NewLine + $" {loggedResponse}", 3000);

                T r = JsonConvert.DeserializeObject<T>(res);
                // statusCode comes from the HTTP reply and overwrites anything the body held.
                r.statusCode = (int)response.StatusCode;

                if(response.StatusCode != HttpStatusCode.OK) throw new HttpRequestException($"Status: {r.statusCode} {Environment.NewLine} {r.name}; {r.message}; {r.cause} ");

                return r;
            }
        }

        /// <summary>
        /// Posts the configured email and password and stores the returned token, user and time. On
        /// failure the previous state is kept, and a response built from the exception is returned
        /// instead of throwing.
        /// </summary>
        public async Task<ArdWalletLoginResponse> LoginAsync()
        {
            try
            {                
                ArdWalletLoginRequest request = new ArdWalletLoginRequest
                {
                    Uri = LOGINURI,
                    email = _username,
                    password = _password
                };

                ArdWalletLoginResponse res = await PostAsync<ArdWalletLoginResponse, ArdWalletLoginRequest>(request);

                _jwtAccessToken = res.jwtAccessToken;
                _user = res.user;
                _lastToken = DateTime.Now;
                
                return res;
            }
            catch (Exception ex)
            {
                return new ArdWalletLoginResponse(ex);
            }
        }

        /// <summary>
        /// Exchanges the stored refresh token for new JWT and refresh tokens. It needs
        /// _jwtAccessToken from an earlier login; without one, the exception lands in the catch and
        /// comes back as an error response.
        /// </summary>
        public async Task<ArdWalletTokenRefreshResponse> RefreshTokenAsync()
        {
            try
            {
                ArdWalletTokenRefreshRequest request = new ArdWalletTokenRefreshRequest
                {
                   Uri = REFRESHTOKENURI,
                   refreshToken = _jwtAccessToken.refreshToken
                };

                ArdWalletTokenRefreshResponse res = await PostAsync<ArdWalletTokenRefreshResponse, ArdWalletTokenRefreshRequest>(request);
                _jwtAccessToken.refreshToken = res.refreshToken;
                _jwtAccessToken.jwtToken = res.jwtToken;
                _lastToken = DateTime.Now;
                
                return res;
            }
            catch (Exception ex)
            {
                return new ArdWalletTokenRefreshResponse(ex);
            }
        }

        public async Task<ArdWalletReadResponse> ReadCode(string keyRead)
        {
            try
            {
                // If this login fails, _lastToken stays null, and reading its Value on the next
                // line throws; the catch turns that into an error response.
                if (!_lastToken.HasValue) await LoginAsync();
                // Refreshes when the token is over an hour old: after 61 minutes TotalHours is
                // about 1.02 and triggers it, after 59 minutes it does not. The refresh result is
                // not checked, so the read goes ahead even if the refresh failed.
                if ((DateTime.Now - _lastToken.Value).TotalHours > 1)
                {
                    await RefreshTokenAsync();
                }
                
                ArdWalletReadRequest request = new ArdWalletReadRequest
                {
                    Uri = READWALLETURI,
                    key = keyRead
                };

                return await PostAsync<ArdWalletReadResponse, ArdWalletReadRequest>(request);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000, "ReadCode");
                return new ArdWalletReadResponse(ex);
            }
        }

        public async Task<ArdWalletWriteTicketResponse> SendTicket(ArdWalletWriteTicketRequest request)
        {
            try
            {
                if (!_lastToken.HasValue) await LoginAsync();
                // Uses a 30-second limit instead, so a ticket sent 31 seconds after the last login
                // or refresh first triggers a refresh.
                if ((DateTime.Now - _lastToken.Value).TotalSeconds > 30)
                {
                    await RefreshTokenAsync();
                }               
                
                // Overwrites any Uri the caller set, so the caller's request object is changed.
                request.Uri = WRITETICKETURI;
                return await this.PostAsync<ArdWalletWriteTicketResponse, ArdWalletWriteTicketRequest>(request);                
            }
            catch(Exception ex)
            {
                Logger.Error(ex, 1000, "SendTicket");
                return new ArdWalletWriteTicketResponse(ex);
            }
        }

    }
}
