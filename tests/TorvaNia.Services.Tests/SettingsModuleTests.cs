using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Settings.Crosscutting;
using Eldatix.TorvaNia.Settings.Module;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Newtonsoft.Json.Linq;
using TestSupport;
using Xunit;

// The modules and services under test read process-wide settings (ConnectivitySettings, EnvironmentSettings) that
// the test classes set each to their own servers: the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorvaNia.Services.Tests
{
    /// <summary>
    /// The settings module started as the module host starts it (module context with its "uri" on a free
    /// 127.0.0.1 port, then the entry point's OnStart, which runs SettingsStartup), with the admin portal
    /// identity server it trusts served here. SQL Server is absent: the connection string points at a closed
    /// 127.0.0.1 port, so a call that reaches a repository fails there; the module answers it with its
    /// exception filter's 400 "NotSpecificException" and logs the failure (SettingsEventSource), whose
    /// stack trace names the controller and service the call went through.
    /// </summary>
    public sealed class SettingsModuleFixture : IDisposable
    {
        private readonly SettingsModuleEntryPoint _entryPoint = new SettingsModuleEntryPoint();
        private readonly ObservableEventListener _log = new ObservableEventListener();

        public SettingsModuleFixture()
        {
            _log.EnableEvents(SettingsEventSource.Log, EventLevel.Error);
            _log.Subscribe(new FailureObserver(Failures));

            Identity = new AdminPortalIdentity();
            ConnectivitySettings.Instance.AdministrationBaseUri = Identity.BaseUri;
            ConnectivitySettings.Instance.SqlConnectionString =
                $"Data Source=127.0.0.1,{CDModuleRunner.FreePort()};Initial Catalog=TorvaNiaAdministration;Connect Timeout=2";
            EnvironmentSettings.Instance.DisableAutomaticMigrations = true;

            Uri = $"http://127.0.0.1:{CDModuleRunner.FreePort()}/";
            CDModuleRunner.Start(_entryPoint, Uri);
        }

        public AdminPortalIdentity Identity { get; }

        public string Uri { get; }

        /// <summary>
        /// Failures the module logged, in order.
        /// </summary>
        public ConcurrentQueue<string> Failures { get; } = new ConcurrentQueue<string>();

        public async Task<(HttpStatusCode status, string body)> SendAsync(HttpMethod method, string path, string token, HttpContent content = null)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
            using (var request = new HttpRequestMessage(method, Uri + path) { Content = content })
            {
                if (token != null)
                {
                    request.Headers.Add("Authorization", "Bearer " + token);
                }

                using (var response = await client.SendAsync(request))
                {
                    return (response.StatusCode, response.Content == null ? null : await response.Content.ReadAsStringAsync());
                }
            }
        }

        public void Dispose()
        {
            CDModuleRunner.Stop(_entryPoint);
            Identity.Dispose();
            _log.Dispose();
        }

        private sealed class FailureObserver : IObserver<EventEntry>
        {
            private readonly ConcurrentQueue<string> _failures;

            public FailureObserver(ConcurrentQueue<string> failures) => _failures = failures;

            public void OnNext(EventEntry value)
            {
                if (value.EventId == 1)
                {
                    _failures.Enqueue(value.Payload[0] as string);
                }
            }

            public void OnError(Exception error) { }

            public void OnCompleted() { }
        }
    }

    /// <summary>
    /// The admin portal identity server as the settings module sees it: discovery document and signing key
    /// under /adminportalidentity, and tokens signed with that key.
    /// </summary>
    public sealed class AdminPortalIdentity : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly TokenSigner _signer = new TokenSigner();

        public AdminPortalIdentity()
        {
            BaseUri = $"http://127.0.0.1:{CDModuleRunner.FreePort()}";
            _listener.Prefixes.Add(BaseUri + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public string BaseUri { get; }

        private string Issuer => BaseUri + "/adminportalidentity";

        public string IssueToken(string scope = "admin_portal_api", RSA signingKey = null)
        {
            var claims = new[] { new Claim("cust_id", "7"), new Claim("name", "admin"), new Claim("role", "Administrator"), new Claim("scope", scope) };
            return _signer.IssueToken(Issuer, claims, signingKey);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch { return; }
                var path = context.Request.Url.AbsolutePath;
                string answer = null;
                if (path == "/adminportalidentity/.well-known/openid-configuration")
                {
                    answer = _signer.Discovery(Issuer);
                }
                else if (path == "/adminportalidentity/.well-known/openid-configuration/jwks")
                {
                    answer = _signer.KeySet();
                }

                var bytes = Encoding.UTF8.GetBytes(answer ?? "[]");
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }

    public class SettingsModuleTests : IClassFixture<SettingsModuleFixture>
    {
        private readonly SettingsModuleFixture _module;

        public SettingsModuleTests(SettingsModuleFixture module)
        {
            _module = module;
        }

        /// <summary>
        /// The module's answer to a call that failed in the database (its exception filter's 400
        /// "NotSpecificException"), and the failure it logged: the database error, raised under the given frame.
        /// </summary>
        private async Task AssertFailsInDatabase(string frame, HttpMethod method, string path, HttpContent content = null, string error = "SqlException")
        {
            var logged = _module.Failures.Count;
            var answer = await _module.SendAsync(method, path, _module.Identity.IssueToken(), content);

            Assert.Equal(HttpStatusCode.BadRequest, answer.status);
            Assert.Equal("NotSpecificException", answer.body);
            Assert.Contains(_module.Failures.Skip(logged), failure => failure.Contains(error) && failure.Contains(frame));
        }

        [Fact]
        public async Task Health_check_is_open_and_settings_need_an_admin_portal_token()
        {
            var health = await _module.SendAsync(HttpMethod.Get, "SettingsHealth/Check", null);
            Assert.Equal(HttpStatusCode.OK, health.status);
            Assert.NotNull(JObject.Parse(health.body)["Version"]);

            Assert.Equal(HttpStatusCode.Unauthorized, (await _module.SendAsync(HttpMethod.Get, "GeneralSettings", null)).status);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _module.SendAsync(HttpMethod.Get, "GeneralSettings", _module.Identity.IssueToken("shop_floor_interface_api"))).status);
            using (var otherKey = new RSACryptoServiceProvider(2048))
            {
                Assert.Equal(HttpStatusCode.Unauthorized, (await _module.SendAsync(HttpMethod.Get, "GeneralSettings", _module.Identity.IssueToken(signingKey: otherKey))).status);
            }
        }

        [Fact]
        public async Task General_settings_are_read_from_and_saved_to_the_settings_database()
        {
            await AssertFailsInDatabase("GeneralSettingsController.Get", HttpMethod.Get, "GeneralSettings");
            await AssertFailsInDatabase("GeneralSettingsService.GetGeneralSettingGroup", HttpMethod.Get, "GeneralSettingGroup");

            // Saving first asks the access control, which asks the tasks database whether to reload the privileges.
            await AssertFailsInDatabase("ContainerAccessControlProvider.ShouldReload", HttpMethod.Put, "GeneralSettingGroup('GeneralSettings')",
                new StringContent("{\"Id\":\"GeneralSettings\"}", Encoding.UTF8, "application/json"), "TasksService.GetLastCompleted");
        }

        [Fact]
        public async Task Diagnostics_settings_are_read_from_the_settings_database()
        {
            await AssertFailsInDatabase("DiagnosticsSettingsController.Get", HttpMethod.Get, "DiagnosticsSettings");
            await AssertFailsInDatabase("DiagnosticsSettingsService.GetDiagnosticsSettingGroup", HttpMethod.Get, "DiagnosticsSettingGroup");
        }

        [Fact]
        public async Task Grid_settings_are_read_and_deleted_many_at_once_in_the_settings_database()
        {
            // The list is a query that runs while the answer is written: its database error comes back as a 500.
            var list = await _module.SendAsync(HttpMethod.Get, "GridSettings", _module.Identity.IssueToken());
            Assert.Equal(HttpStatusCode.InternalServerError, list.status);
            Assert.Contains("SqlException", list.body);

            await AssertFailsInDatabase("GetEntity", HttpMethod.Get, "GridSettings('g1')");
            await AssertFailsInDatabase("DeleteMany", HttpMethod.Post, "GridSettings/DeleteMany",
                new StringContent("{\"keys\":[\"g1\",\"g2\"]}", Encoding.UTF8, "application/json"));
        }

        [Fact]
        public async Task Customer_logo_is_read_from_the_settings_database_and_an_upload_must_be_an_image()
        {
            await AssertFailsInDatabase("CustomerSettingsController.GetCustomerLogo", HttpMethod.Get, "CustomerSettings/GetCustomerLogo");
            await AssertFailsInDatabase("CustomerSettingsService.Delete", HttpMethod.Delete, "CustomerSettings");

            var upload = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("not an image")), "file", "logo.png" } };
            var answer = await _module.SendAsync(HttpMethod.Post, "CustomerSettings/UploadImageFile", _module.Identity.IssueToken(), upload);
            Assert.Equal(HttpStatusCode.BadRequest, answer.status);
            Assert.Contains("CannotConverterImageTypeDocumentToRealImage", answer.body);
        }
    }
}
