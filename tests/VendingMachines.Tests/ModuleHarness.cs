using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines.Module;
using TestSupport;

namespace VendingMachines.Tests
{
    /// <summary>
    /// The shop-floor interface the vending module talks to, served on 127.0.0.1 for the tests: its identity
    /// server (discovery document, signing keys, tokens signed with a key made here), the stock daily-use
    /// OData views, logs, accessories and notifications. Storage devices and stock locations are JSON entries
    /// keyed by id; an unknown location id answers as a compartment (Z 3) of the emulated cabinet S1.
    /// </summary>
    internal sealed class ShopFloorServer : ShopFloorStandIn
    {
        public ShopFloorServer()
        {
            StorageDevices["S1"] = Device("S1", "MphAvc100", "127.0.0.1:1");
        }

        public ConcurrentDictionary<string, string> StorageDevices { get; } = new ConcurrentDictionary<string, string>();

        public ConcurrentDictionary<string, string> Locations { get; } = new ConcurrentDictionary<string, string>();

        public ConcurrentDictionary<string, string> StorageModules { get; } = new ConcurrentDictionary<string, string>();

        public static string Device(string id, string manufacturer, string address, string serialNumber = "SN1", int boxNumber = 0)
            => "{\"Id\":\"" + id + "\",\"Name\":\"" + id + "\",\"DeviceType\":\"LocationControlled\",\"Manufacturer\":\"" + manufacturer + "\",\"IPAddress\":\"" + address +
               "\",\"SerialNumber\":\"" + serialNumber + "\",\"CommunicationPort\":0,\"CommunicationPort@odata.type\":\"#Int16\",\"BoxNumber\":" + boxNumber + ",\"BoxNumber@odata.type\":\"#Int16\"}";

        /// <summary>
        /// A stock location of a storage device, with the fields its hardware location is built from (Address among them).
        /// </summary>
        public static string Location(string id, string storageDeviceId, string manufacturer, string fields)
            => "{\"Id\":\"" + id + "\",\"DeviceId\":\"Device1\",\"StorageDeviceId\":\"" + storageDeviceId + "\",\"Manufacturer\":\"" + manufacturer +
               "\",\"CommunicationPort\":0,\"StorageDeviceType\":0," + fields + "}";

        /// <summary>
        /// A token as the shop-floor identity server issues it: signed with its key, for the shop-floor interface.
        /// </summary>
        public string IssueToken(int customerId = 1, RSA signingKey = null)
        {
            var claims = new[] { new Claim("cust_id", customerId.ToString()), new Claim("scope", "shop_floor_interface_api"), new Claim("name", "operator"), new Claim("sub", "u1") };
            return Signer.IssueToken(Issuer, claims, signingKey);
        }

        public bool WaitFor(Func<string, bool> request, int timeoutMs = 10000)
        {
            return SpinWait.SpinUntil(() => Requests.Any(request), timeoutMs);
        }

        protected override string Answer(string method, string path, string body, HttpListenerRequest request)
        {
            if (path.StartsWith("/shopfloorinterfaceidentity/connect/token"))
                return TokenAnswer(IssueToken(int.Parse(request.QueryString["customerId"] ?? "1")));
            if (path.Contains("ShopFloorPrivileges/Get")) return "{\"CanCancelPick\":true}";
            if (path.Contains("/StorageDeviceViews"))
                return "{\"value\":[" + string.Join(",", StorageDevices.Where(x => !path.Contains(" and (Id eq ") || path.Contains("(Id eq '" + x.Key + "')")).Select(x => x.Value)) + "]}";
            if (path.Contains("/StockLocationViews('"))
            {
                var id = path.Split('\'')[1];
                return Locations.TryGetValue(id, out var location) ? location : Location(id, "S1", "MphAvc100", "\"Address\":\"\",\"Z\":3");
            }
            if (path.Contains("/DailyUseStorageModules"))
                return "{\"value\":[" + string.Join(",", StorageModules.Where(x => path.Contains("Id eq '" + x.Key + "'")).Select(x => x.Value)) + "]}";
            return "{}";
        }
    }

    /// <summary>
    /// Starts the vending module as the module host does: a module context holding the module's settings
    /// ("uri" on a free 127.0.0.1 port) and the runtime service, then the entry point's OnStart, which starts
    /// its web app. The module's own settings point the shop-floor interface at the given server.
    /// </summary>
    internal sealed class VendingModule : IDisposable
    {
        private readonly VendingMachinesModuleEntryPoint _entryPoint = new VendingMachinesModuleEntryPoint();

        public VendingModule(ShopFloorServer shopFloor)
        {
            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = shopFloor.BaseUri;
            ConnectivitySettings.Instance.BaseUri = shopFloor.BaseUri;
            ConnectivitySettings.Instance.IsOnPremise = true;
            SecuritySettings.Instance.CustomerSecret = "local";
            SecuritySettings.Instance.CustomerId = 1;
            SecuritySettings.Instance.BrandId = 1;
            var vending = VendingMachinesSettings.Instance;
            vending.EmulatorWaitLocationUnlockedTimeout = vending.EmulatorWaitLocationOpenedTimeout = 100;
            vending.EmulatorWaitLocationClosedTimeout = vending.EmulatorWaitGroupLocationClosedTimeout = 300;
            vending.EmulatorWaitFinishTimeout = 300;

            Uri = $"http://127.0.0.1:{CDModuleRunner.FreePort()}/";
            CDModuleRunner.Start(_entryPoint, Uri);
        }

        public string Uri { get; }

        public HttpClient Client(string token)
        {
            var client = new HttpClient { BaseAddress = new Uri(Uri + "VendingMachine/"), Timeout = TimeSpan.FromSeconds(20) };
            client.DefaultRequestHeaders.Add("DeviceId", "Device1");
            if (token != null) client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            return client;
        }

        public void Dispose() => CDModuleRunner.Stop(_entryPoint);
    }
}
