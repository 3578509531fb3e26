using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading;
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
    internal sealed class ShopFloor : ShopFloorStandIn
    {
        private readonly DailyUseNotificationModuleEntryPoint _module = new DailyUseNotificationModuleEntryPoint();

        public ShopFloor() : base("/shopfloorinterfaceidentity/", "/VendingMachine/")
        {
            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = BaseUri;
            ConnectivitySettings.Instance.IsOnPremise = true;
            ConnectivitySettings.Instance.DeviceId = "Device1";
            SecuritySettings.Instance.CustomerId = 1;
            SecuritySettings.Instance.CustomerSecret = "local";
            SecuritySettings.Instance.BrandId = 1;
            CDModuleRunner.Start(_module, BaseUri + "/DailyUseNotification/");
        }

        public string HubUri => BaseUri + "/DailyUseNotification/DailyUseNotification";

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
            return Signer.IssueToken(Issuer, userName == null ? claims : claims.Concat(new[] { new Claim("name", userName) }));
        }

        /// <summary>
        /// A started hub client of the user, connected to the daily-use notification hub.
        /// </summary>
        public HubClient Connect(int customerId, string userName) => new HubClient(HubUri, IssueToken(customerId, userName));

        protected override string Answer(string method, string path, string body, HttpListenerRequest request)
        {
            if (path.StartsWith("/VendingMachine/"))
            {
                VendingRequests.Enqueue(method + " " + request.Url.AbsolutePath + " " + body);
                return string.Empty;
            }
            if (path.StartsWith("/shopfloorinterfaceidentity/connect/token"))
                return TokenAnswer(IssueToken(int.Parse(request.QueryString["customerId"] ?? "0")));
            return path.StartsWith("/shopfloorinterfaceidentity/Account/Invalidated") ? "[]" : null;
        }

        public override void Dispose()
        {
            CDModuleRunner.Stop(_module);
            base.Dispose();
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
