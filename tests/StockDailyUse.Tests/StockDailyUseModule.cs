using System;
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Threading;
using Eldatix.TorvaNia.Application.Workflows;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Notifications;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Module;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using TestSupport;
using Xunit;

namespace StockDailyUse.Tests
{
    /// <summary>
    /// The stock daily-use module running as the module host starts it, under /StockDailyUse/ of the shop-floor
    /// interface's origin (a free 127.0.0.1 port), with what it talks to served here: the shop-floor identity server
    /// under /shopfloorinterfaceidentity/ of that origin (discovery document, signing keys, no invalidated users), the
    /// Administration's address under /Administration/ of it (every request recorded and answered 404: no
    /// Administration server is here) and, where the daily-use database would be, a port that takes each connection and
    /// closes it at once (no SQL Server is here), counting the connections.
    /// </summary>
    public sealed class RunningModule : IDisposable
    {
        private readonly StockDailyUseModuleEntryPoint _entryPoint = new StockDailyUseModuleEntryPoint();
        private readonly ShopFloor _identity = new ShopFloor();
        private readonly AbsentDatabase _database = new AbsentDatabase();
        private readonly ObservableEventListener _log = new ObservableEventListener();
        private readonly ObservableEventListener _moduleLog = new ObservableEventListener();

        public RunningModule()
        {
            _log.EnableEvents(StockEventSource.DailyUseInstanceLog, EventLevel.Error);
            _log.Subscribe(new LogObserver(Failures, x => string.Join(" ", x.Payload.Select(y => y?.ToString()))));
            _moduleLog.EnableEvents(WorkflowsEventSource.Log, EventLevel.Verbose);
            _moduleLog.EnableEvents(NotificationEventSource.Log, EventLevel.Verbose);
            _moduleLog.Subscribe(new LogObserver(ModuleLog, x => x.FormattedMessage));
            // One origin for the identity server and the module, as the shop-floor interface serves them.
            var identityBase = _identity.BaseUri;

            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = identityBase;
            ConnectivitySettings.Instance.IsOnPremise = true;
            ConnectivitySettings.Instance.AdministrationBaseUri = identityBase + "/Administration";
            ConnectivitySettings.Instance.SqlConnectionString =
                $"Data Source=127.0.0.1,{_database.Port};Initial Catalog=TorvaNiaDailyUse;User ID=sa;Password=none;Connect Timeout=2;Pooling=false";
            EnvironmentSettings.Instance.DisableAutomaticMigrations = true;
            StorageFolder = Path.Combine(Path.GetTempPath(), "StockDailyUse.Tests-" + Guid.NewGuid().ToString("N"));
            CDStorageSettings.Instance.Accounts = new CDAccounts { Storage = new CDStorage { Type = "FileSystem", ConnectionString = StorageFolder } };

            Uri = identityBase + "/StockDailyUse/";
            CDModuleRunner.Start(_entryPoint, Uri);
        }

        public string Uri { get; }

        /// <summary>The module's file-system storage account.</summary>
        public string StorageFolder { get; }

        public int DatabaseConnections => _database.Connections;

        /// <summary>What the module logged as failures (StockEventSource), in order.</summary>
        public ConcurrentQueue<string> Failures { get; } = new ConcurrentQueue<string>();

        /// <summary>What the synchronization workflows and the notification clients logged, in order.</summary>
        public ConcurrentQueue<string> ModuleLog { get; } = new ConcurrentQueue<string>();

        /// <summary>The paths of the requests made to the Administration's address.</summary>
        public ConcurrentQueue<string> AdministrationRequests => _identity.AdministrationRequests;

        /// <summary>A shop-floor token of customer 1, as the shop-floor identity server issues it.</summary>
        public string Token() => _identity.Token();

        public HttpClient Client(bool withToken = true, string deviceId = "Device1")
        {
            var client = new HttpClient { BaseAddress = new Uri(Uri), Timeout = TimeSpan.FromSeconds(60) };
            if (withToken) client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token());
            if (deviceId != null) client.DefaultRequestHeaders.Add("DeviceId", deviceId);
            return client;
        }

        /// <summary>Sends the request and checks its status; the answer's body is returned.</summary>
        public static string Send(HttpClient client, HttpMethod method, string path, HttpStatusCode expected, string json = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            using (var response = client.SendAsync(request).Result)
            {
                var body = response.Content.ReadAsStringAsync().Result;
                Assert.True(expected == response.StatusCode, $"{method} {path}: {(int)response.StatusCode} {body}");
                return body;
            }
        }

        /// <summary>
        /// As Send, and checks that the request did not go to the daily-use database. The synchronization worker polls
        /// the database in the background, so a request is retried twice when a connection came while it ran.
        /// </summary>
        public string SendNotToTheDatabase(HttpClient client, HttpMethod method, string path, HttpStatusCode expected, string json = null)
        {
            for (var attempt = 1; ; attempt++)
            {
                var connections = _database.Connections;
                var body = Send(client, method, path, expected, json);
                if (_database.Connections == connections) return body;
                Assert.True(attempt < 3, $"{method} {path} went to the database");
            }
        }

        /// <summary>As Send, and checks that the request went to the daily-use database.</summary>
        public string SendToTheDatabase(HttpClient client, HttpMethod method, string path, HttpStatusCode expected, string json = null)
        {
            var connections = _database.Connections;
            var body = Send(client, method, path, expected, json);
            Assert.True(_database.Connections > connections, $"{method} {path} did not reach the database");
            return body;
        }

        private sealed class ShopFloor : ShopFloorStandIn
        {
            public ShopFloor() : base("/shopfloorinterfaceidentity/", "/Administration/") { }

            public ConcurrentQueue<string> AdministrationRequests { get; } = new ConcurrentQueue<string>();

            public string Token() => Signer.IssueToken(Issuer, new[]
            {
                new Claim("cust_id", "1"), new Claim("scope", "shop_floor_interface_api"), new Claim("name", "operator"), new Claim("sub", "u1")
            });

            protected override string Answer(string method, string path, string body, HttpListenerRequest request)
            {
                if (path.StartsWith("/Administration/")) AdministrationRequests.Enqueue(request.Url.AbsolutePath);
                return path.Contains("/Account/Invalidated") ? "[]" : null;
            }
        }

        private sealed class LogObserver : IObserver<EventEntry>
        {
            private readonly ConcurrentQueue<string> _entries;
            private readonly Func<EventEntry, string> _text;

            public LogObserver(ConcurrentQueue<string> entries, Func<EventEntry, string> text)
            {
                _entries = entries;
                _text = text;
            }

            public void OnNext(EventEntry value) => _entries.Enqueue(_text(value));

            public void OnError(Exception error) { }

            public void OnCompleted() { }
        }

        public void Dispose()
        {
            _log.Dispose();
            _moduleLog.Dispose();
            CDModuleRunner.Stop(_entryPoint);
            _identity.Dispose();
            _database.Dispose();
            if (Directory.Exists(StorageFolder)) Directory.Delete(StorageFolder, true);
        }
    }
}
