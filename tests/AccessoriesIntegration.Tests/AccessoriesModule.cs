using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Threading;
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;
using Eldatix.TorvaNia.Integration.Accessories.Module;
using TestSupport;

namespace AccessoriesIntegration.Tests
{
    /// <summary>
    /// The shop-floor interface the accessories module talks to, served on 127.0.0.1 for the tests: its identity
    /// server (discovery document, signing keys, tokens signed with a key made here) and the daily-use
    /// notifications. The access-control daily-use module's one-time access route answers 404 here, as for a key
    /// that module does not know.
    /// </summary>
    internal sealed class ShopFloorServer : ShopFloorStandIn
    {
        public string IssueToken()
        {
            var claims = new[] { new Claim("cust_id", "1"), new Claim("scope", "shop_floor_interface_api"), new Claim("name", "operator"), new Claim("sub", "u1") };
            return Signer.IssueToken(Issuer, claims);
        }

        public bool WaitFor(Func<string, bool> request) => SpinWait.SpinUntil(() => Requests.Any(request), 10000);

        protected override string Answer(string method, string path, string body, HttpListenerRequest request)
        {
            if (path.StartsWith("/shopfloorinterfaceidentity/connect/token"))
                return TokenAnswer(IssueToken());
            if (path.StartsWith("/DailyUseNotification/"))
                return "{}";
            return null;
        }
    }

    /// <summary>
    /// Starts the accessories module as the module host does (settings "uri" on a free 127.0.0.1 port, then the
    /// entry point's OnStart). The shop-floor interface is the given server; the accessories client's base
    /// (BaseUri) is the module, so the callers in this process reach it as they would on a terminal.
    /// </summary>
    internal sealed class AccessoriesModule : IDisposable
    {
        private readonly AccessoriesIntegrationModuleEntryPoint _entryPoint = new AccessoriesIntegrationModuleEntryPoint();

        public AccessoriesModule(ShopFloorServer shopFloor)
        {
            var port = CDModuleRunner.FreePort();
            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = shopFloor.BaseUri;
            ConnectivitySettings.Instance.BaseUri = $"http://127.0.0.1:{port}";
            ConnectivitySettings.Instance.DeviceId = "Device1";
            ConnectivitySettings.Instance.IsOnPremise = true;
            SecuritySettings.Instance.CustomerSecret = "local";
            SecuritySettings.Instance.CustomerId = 1;
            SecuritySettings.Instance.BrandId = 1;
            StorageFolder = Path.Combine(Path.GetTempPath(), "accessories-" + Guid.NewGuid().ToString("N"));
            CDStorageSettings.Instance.Accounts = new CDAccounts { Storage = new CDStorage { Type = "FileSystem", ConnectionString = StorageFolder } };

            Uri = $"http://127.0.0.1:{port}/";
            CDModuleRunner.Start(_entryPoint, Uri);
        }

        public string Uri { get; }

        private string StorageFolder { get; }

        /// <summary>
        /// The module's own listening service (the one its controllers use).
        /// </summary>
        public IListeningService ListeningService =>
            ((IContainer)typeof(AccessoriesIntegrationModuleEntryPoint).GetField("_container", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_entryPoint))
            .Resolve<IListeningService>();

        public HttpClient Client(string token)
        {
            var client = new HttpClient { BaseAddress = new Uri(Uri + "AccessoriesIntegration/"), Timeout = TimeSpan.FromSeconds(20) };
            if (token != null) client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            return client;
        }

        public void Dispose()
        {
            CDModuleRunner.Stop(_entryPoint);
            if (Directory.Exists(StorageFolder)) Directory.Delete(StorageFolder, true);
        }
    }
}
