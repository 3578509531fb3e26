using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Security;
using Xunit;

namespace TorvaNia.Foundation.Tests
{
    /// <summary>
    /// A token endpoint on 127.0.0.1: answers client "sfi" with a token, any other client with 401.
    /// </summary>
    public sealed class TokenEndpoint : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public TokenEndpoint()
        {
            // Port 0 lets the operating system pick a free port; the probe is stopped again so the
            // HttpListener can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            // Requests are served in the background until the listener is closed.
            Task.Run(Serve);
        }

        public int Port { get; }

        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public string SettingsJson => $@"{{
  ""Connectivity"": {{ ""IsOnPremise"": true, ""AdministrationBaseUri"": ""http://127.0.0.1:{Port}"", ""ShopFloorInterfaceBaseUri"": ""http://127.0.0.1:{Port}"", ""ManagementBaseUri"": ""http://127.0.0.1:{Port}"" }},
  ""Security"": {{ ""CustomerId"": 7, ""CustomerSecret"": ""s&cret"", ""BrandId"": 3 }}
}}";

        /// <summary>
        /// Each request is recorded as method, path with query, and body before it is answered, so
        /// tests can check what the provider sent.
        /// </summary>
        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // GetContextAsync throws once Dispose has closed the listener, which ends the
                    // loop.
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }

                Requests.Enqueue(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + body);

                var ok = body.Contains("client_id=sfi");
                // "sfi-short" also contains "client_id=sfi", so it is accepted too, but with a
                // lifetime of 600 seconds instead of 3600.
                var expiresIn = body.Contains("client_id=sfi-short") ? 600 : 3600;
                var answer = Encoding.UTF8.GetBytes(ok ? @"{""access_token"":""token-1"",""expires_in"":" + expiresIn + @",""token_type"":""Bearer""}" : "denied");
                context.Response.StatusCode = ok ? 200 : 401;
                context.Response.ContentType = ok ? "application/json" : "text/plain";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>
    /// One endpoint serves every test of the class, so Requests also holds the requests of tests
    /// that ran earlier.
    /// </summary>
    public class TokenProviderTests : IClassFixture<TokenEndpoint>
    {
        private readonly TokenEndpoint _endpoint;

        public TokenProviderTests(TokenEndpoint endpoint)
        {
            _endpoint = endpoint;
            // xUnit builds the class anew for each test, so the settings are applied again before
            // every test.
            TestSettings.Use(endpoint.SettingsJson);
        }

        [Fact]
        public async Task On_premise_provider_gets_a_client_credentials_token_and_caches_it()
        {
            var token = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("sfi", "api");
            var again = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("sfi", "api");

            Assert.Equal("token-1", token);
            Assert.Equal("token-1", again);
            // The trailing '&' keeps the sfi-short requests in the shared queue from matching; a
            // single request shows the second call was served from the cache.
            Assert.Single(_endpoint.Requests, r => r.Contains("client_id=sfi&"));
            // The customer secret "s&cret" travels URL-encoded as s%26cret in the query.
            Assert.Contains(_endpoint.Requests, r =>
                r.StartsWith("POST /adminportalidentity/connect/token?customerSecret=s%26cret&customerId=7&brandId=3 ")
                && r.Contains("grant_type=client_credentials") && r.Contains("scope=api"));
        }

        [Fact]
        public async Task Token_expiring_within_ten_minutes_is_not_reused()
        {
            // 600 seconds is ten minutes, inside the margin, so the second call asks the endpoint
            // again.
            await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("sfi-short", "api");
            await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("sfi-short", "api");

            Assert.Equal(2, _endpoint.Requests.Count(r => r.Contains("client_id=sfi-short")));
        }

        [Fact]
        public async Task Refused_request_throws_with_the_http_status()
        {
            // The body of "other" has no client_id=sfi, so the endpoint answers 401.
            var exception = await Assert.ThrowsAsync<TokenProviderException>(
                () => TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("other", "api"));

            Assert.Equal(HttpStatusCode.Unauthorized, exception.HttpStatusCode);
        }
    }
}
