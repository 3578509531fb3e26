using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using Eldatix.TorvaNia.AccessControl.DailyUse.Module;
using Eldatix.TorvaNia.Configuration;
using TestSupport;

namespace TorvaNia.Services.Tests
{
    /// <summary>
    /// What the daily-use access-control module talks to, served on 127.0.0.1 for the tests: the shop-floor
    /// identity server (discovery document, signing keys, tokens signed with a key made here) and the Apex
    /// (Trajectory) API under /apex/ (client-credentials token, users; 401 without the token). Apex users are
    /// kept by employee id.
    /// </summary>
    internal sealed class ShopFloorAndApexServer : ShopFloorStandIn
    {
        /// <summary>
        /// Apex users by employee id: JSON of firstName, middleName, lastName and deviceAccessAttrs.
        /// </summary>
        public ConcurrentDictionary<string, string> ApexUsers { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// A token as the shop-floor identity server issues it: signed with its key, for the shop-floor interface.
        /// </summary>
        public string IssueToken(int customerId = 1)
        {
            var claims = new[]
            {
                new Claim("cust_id", customerId.ToString()), new Claim("scope", "shop_floor_interface_api"), new Claim("name", "operator"), new Claim("sub", "u1"),
                new Claim("apex_client_id", "apex-client"), new Claim("apex_client_secret", "apex-secret")
            };
            return Signer.IssueToken(Issuer, claims);
        }

        private const string Unauthorized = "{\"message\":\"Unauthorized\"}";

        protected override int Status(string answer) => answer == Unauthorized ? 401 : base.Status(answer);

        protected override string Answer(string method, string path, string body, HttpListenerRequest request)
        {
            if (path.StartsWith("/shopfloorinterfaceidentity/Account/Invalidated"))
                return "[]";
            if (path.StartsWith("/apex/token"))
                return body.Contains("client_secret=") ? "{\"access_token\":\"apex-token\"}" : null;
            if (path.StartsWith("/apex/") && request.Headers["Authorization"] != "Bearer apex-token")
                return Unauthorized;
            if (path.StartsWith("/apex/users?") && method == "GET")
                return "{\"users\":[" + string.Join(",", ApexUsers.Values.Where(x => x.Contains("\"ACTIVE\""))) + "]}";
            if (path == "/apex/users" && method == "POST")
            {
                ApexUsers[EmployeeId(body)] = body;
                return "{}";
            }
            if (path.StartsWith("/apex/users/") && method == "PATCH")
            {
                ApexUsers.TryRemove(path.Substring("/apex/users/".Length), out _);
                ApexUsers[EmployeeId(body)] = body;
                return "{}";
            }
            return null;
        }

        private static string EmployeeId(string userJson) => Newtonsoft.Json.Linq.JObject.Parse(userJson)["deviceAccessAttrs"]["employeeId"].ToString();
    }

    /// <summary>
    /// Starts the daily-use access-control module as the module host does: a module context holding the
    /// module's settings ("uri" on a free 127.0.0.1 port) and the runtime service, then the entry point's
    /// OnStart, which starts its web app. The module's settings point the shop-floor interface and the Apex API
    /// at the given server, the daily-use database at the given address, where no SQL Server answers, and its
    /// storage account at a new folder.
    /// </summary>
    internal sealed class AccessControlModule : IDisposable
    {
        private readonly AccessControlDailyUseModuleEntryPoint _entryPoint = new AccessControlDailyUseModuleEntryPoint();
        private readonly string _storageFolder = Path.Combine(Path.GetTempPath(), "AccessControlDailyUse.Tests-" + Guid.NewGuid().ToString("N"));

        public AccessControlModule(ShopFloorAndApexServer server, AbsentDatabase database)
        {
            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = server.BaseUri;
            ConnectivitySettings.Instance.BaseUri = server.BaseUri;
            ConnectivitySettings.Instance.ApexAPIBaseUri = server.BaseUri + "/apex/";
            ConnectivitySettings.Instance.IsOnPremise = true;
            ConnectivitySettings.Instance.SqlConnectionString = $"Data Source=127.0.0.1,{database.Port};Initial Catalog=TorvaNiaDailyUse;User ID=sa;Password=none;Connect Timeout=2;Pooling=false";
            CDStorageSettings.Instance.Accounts = new CDAccounts { Storage = new CDStorage { Type = "FileSystem", ConnectionString = _storageFolder } };

            Uri = $"http://127.0.0.1:{CDModuleRunner.FreePort()}/";
            CDModuleRunner.Start(_entryPoint, Uri);
        }

        public string Uri { get; }

        public HttpClient Client(string token)
        {
            var client = new HttpClient { BaseAddress = new Uri(Uri), Timeout = TimeSpan.FromSeconds(60) };
            if (token != null) client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            return client;
        }

        public void Dispose()
        {
            CDModuleRunner.Stop(_entryPoint);
            if (Directory.Exists(_storageFolder)) Directory.Delete(_storageFolder, true);
        }
    }
}
