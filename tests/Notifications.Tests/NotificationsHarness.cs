using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Notifications.DailyUse;
using Eldatix.TorvaNia.Notifications.DailyUse.Module;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json.Linq;
using TestSupport;

namespace Notifications.Tests
{
    /// <summary>
    /// The shop-floor interface on one 127.0.0.1 port, as the module and its clients see it: the identity server
    /// (discovery, signing keys, client-credentials tokens for the customer asked) and the vending machine API,
    /// served here, and the notification module under /DailyUseNotification/, started as the module host does.
    /// </summary>
    internal sealed class ShopFloor : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly TokenSigner _signer = new TokenSigner();
        private readonly DailyUseNotificationModuleEntryPoint _module = new DailyUseNotificationModuleEntryPoint();

        public ShopFloor()
        {
            Port = CDModuleRunner.FreePort();
            _listener.Prefixes.Add(BaseUri + "/shopfloorinterfaceidentity/");
            _listener.Prefixes.Add(BaseUri + "/VendingMachine/");
            _listener.Start();
            Task.Run(Serve);

            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = BaseUri;
            ConnectivitySettings.Instance.IsOnPremise = true;
            ConnectivitySettings.Instance.DeviceId = "Device1";
            SecuritySettings.Instance.CustomerId = 1;
            SecuritySettings.Instance.CustomerSecret = "local";
            SecuritySettings.Instance.BrandId = 1;
            CDModuleRunner.Start(_module, BaseUri + "/DailyUseNotification/");
        }

        public int Port { get; }

        public string BaseUri => $"http://127.0.0.1:{Port}";

        public string HubUri => BaseUri + "/DailyUseNotification/DailyUseNotification";

        private string Issuer => BaseUri + "/shopfloorinterfaceidentity";

        /// <summary>
        /// "METHOD path body" of every request to the vending machine API, in order.
        /// </summary>
        public ConcurrentQueue<string> VendingRequests { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// A user's token of the shop-floor identity server, for the notification API.
        /// </summary>
        public string IssueToken(int customerId, string userName = null)
        {
            var claims = new[] { new Claim("cust_id", customerId.ToString()), new Claim("scope", "notification_api"), new Claim("sub", "u" + customerId) };
            return _signer.IssueToken(Issuer, userName == null ? claims : claims.Concat(new[] { new Claim("name", userName) }));
        }

        /// <summary>
        /// A started hub client of the user, connected to the daily-use notification hub.
        /// </summary>
        public HubClient Connect(int customerId, string userName) => new HubClient(HubUri, IssueToken(customerId, userName));

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                var path = context.Request.Url.AbsolutePath;
                string answer = null;
                if (path.StartsWith("/VendingMachine/"))
                {
                    VendingRequests.Enqueue(context.Request.HttpMethod + " " + path + " " + body);
                    answer = string.Empty;
                }
                else if (path.EndsWith("/jwks"))
                    answer = _signer.KeySet();
                else if (path.EndsWith("/openid-configuration"))
                    answer = _signer.Discovery(Issuer, ",\"token_endpoint\":\"" + Issuer + "/connect/token\"");
                else if (path.EndsWith("/connect/token"))
                    answer = "{\"access_token\":\"" + IssueToken(int.Parse(context.Request.QueryString["customerId"] ?? "0")) + "\",\"token_type\":\"Bearer\",\"expires_in\":3600}";
                else if (path.EndsWith("/Account/Invalidated"))
                    answer = "[]";
                var bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            CDModuleRunner.Stop(_module);
            _listener.Close();
        }
    }

    /// <summary>
    /// A SignalR client of the daily-use notification hub (the Microsoft.AspNet.SignalR.Client HubConnection), with
    /// a bearer token; it records each hub method the server calls on it with the call's arguments.
    /// </summary>
    internal sealed class HubClient : IDisposable
    {
        public HubClient(string hubUri, string token)
        {
            Connection = new HubConnection(hubUri);
            Connection.Headers.Add("Authorization", "Bearer " + token);
            Proxy = Connection.CreateHubProxy(nameof(DailyUseNotificationHub));
            foreach (var method in typeof(IDailyUseNotificationHub).GetMethods())
            {
                var name = method.Name;
                Proxy.Subscribe(name).Received += args => Calls.Enqueue(Tuple.Create(name, new JArray(args)));
            }

            Connection.Start().Wait(TimeSpan.FromSeconds(30));
        }

        public HubConnection Connection { get; }

        public IHubProxy Proxy { get; }

        public ConcurrentQueue<Tuple<string, JArray>> Calls { get; } = new ConcurrentQueue<Tuple<string, JArray>>();

        /// <summary>
        /// The arguments of the first call of <paramref name="method"/> within the timeout, or null.
        /// </summary>
        public JArray Received(string method, int timeoutMs = 10000)
        {
            Tuple<string, JArray> call = null;
            SpinWait.SpinUntil(() => (call = Calls.FirstOrDefault(c => c.Item1 == method)) != null, timeoutMs);
            return call?.Item2;
        }

        public void Dispose()
        {
            Connection.Stop(TimeSpan.FromSeconds(5));
            Connection.Dispose();
        }
    }
}
