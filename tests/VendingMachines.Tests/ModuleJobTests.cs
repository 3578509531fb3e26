using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Module;
using Eldatix.TorvaNia.VendingMachines.Services;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;
using VendingMachines.Simulators;
using Xunit;

namespace VendingMachines.Tests
{
    /// <summary>
    /// The shop-floor interface the vending module talks to (token, stock daily-use OData, logs,
    /// notifications), served on 127.0.0.1 for the tests: one cabinet S1 (MPH AVC-100) with location L1 at Z 3.
    /// </summary>
    internal sealed class ShopFloorServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public ShopFloorServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        public int Port { get; }

        public string CabinetAddress { get; set; } = "127.0.0.1:1";

        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public bool WaitFor(string path, int timeoutMs)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                if (Requests.Any(x => x.Contains(path))) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch { return; }
                var path = Uri.UnescapeDataString(context.Request.Url.PathAndQuery);
                Requests.Enqueue(context.Request.HttpMethod + " " + path);
                var body = Answer(path);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path)
        {
            if (path.Contains("/connect/token")) return "{\"access_token\":\"t\",\"token_type\":\"Bearer\",\"expires_in\":3600}";
            if (path.Contains("ShopFloorPrivileges/Get")) return "{\"CanCancelPick\":true}";
            if (path.Contains("StorageDeviceViews"))
                return "{\"value\":[{\"Id\":\"S1\",\"Name\":\"Cabinet\",\"DeviceType\":\"LocationControlled\",\"Manufacturer\":\"MphAvc100\",\"IPAddress\":\"" + CabinetAddress +
                       "\",\"SerialNumber\":\"SN1\",\"CommunicationPort\":0,\"CommunicationPort@odata.type\":\"#Int16\",\"BoxNumber\":0,\"BoxNumber@odata.type\":\"#Int16\"}]}";
            if (path.Contains("StockLocationViews"))
                return "{\"value\":[{\"Id\":\"L1\",\"Manufacturer\":\"MphAvc100\",\"Address\":\"" + CabinetAddress + "\",\"Z\":3,\"CommunicationPort\":0,\"StorageDeviceType\":0,\"StorageDeviceId\":\"S1\"}]}";
            return "{}";
        }

        public void Dispose() => _listener.Close();
    }

    /// <summary>
    /// The vending jobs over HTTP through the controllers as the module joins them (its entry point's
    /// Web API configuration, in memory), against the shop-floor server above.
    /// </summary>
    public class ModuleJobTests
    {
        private static readonly ShopFloorServer ShopFloor;
        private static readonly HttpClient Api;

        static ModuleJobTests()
        {
            ShopFloor = new ShopFloorServer();
            var uri = $"http://127.0.0.1:{ShopFloor.Port}";
            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = uri;
            ConnectivitySettings.Instance.BaseUri = uri;
            ConnectivitySettings.Instance.IsOnPremise = true;
            SecuritySettings.Instance.CustomerSecret = "local";
            SecuritySettings.Instance.CustomerId = 1;
            SecuritySettings.Instance.BrandId = 1;
            var vending = VendingMachinesSettings.Instance;
            vending.EmulatorWaitLocationUnlockedTimeout = vending.EmulatorWaitLocationOpenedTimeout = 100;
            vending.EmulatorWaitLocationClosedTimeout = vending.EmulatorWaitGroupLocationClosedTimeout = 300;
            vending.EmulatorWaitFinishTimeout = 300;

            var config = new HttpConfiguration();
            typeof(VendingMachinesModuleEntryPoint).GetMethod("ConfigureWebApi", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new VendingMachinesModuleEntryPoint(), new object[] { null, config });
            Api = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://127.0.0.1/VendingMachine/"), Timeout = TimeSpan.FromSeconds(20) };
            Api.DefaultRequestHeaders.Add("DeviceId", "Device1");
            Api.DefaultRequestHeaders.Add("Authorization", "Bearer t");
        }

        private static void AsCustomer() => Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(Claims.CustomerId, "1") }, "test"));

        private static async Task<HttpStatusCode> Get(string action) => (await Api.GetAsync(action).ConfigureAwait(false)).StatusCode;

        private static async Task<HttpStatusCode> Post(string action, string json)
            => (await Api.PostAsync(action, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false)).StatusCode;

        private static void Emulator(bool on) => VendingMachinesSettings.Instance.IsEmulatorEnabled = on;

        [Fact(Timeout = 30000)]
        public async Task InitializeMachines_FetchesStorageDevices_AndInitializesEachMachine()
        {
            Emulator(true);
            AsCustomer();
            Assert.Equal(HttpStatusCode.NoContent, await Post("InitializeMachines", "{\"CustomerId\":1,\"DeviceId\":\"Device1\"}"));
            Assert.True(ShopFloor.WaitFor("GET /StockDailyUse/StorageDeviceViews?$filter=((DeviceId eq 'Device1'))", 10000));
        }

        [Fact(Timeout = 30000)]
        public async Task OpenForPick_WithEmulator_RunsOpenAndCloseEvents_AndCancelIsAccepted()
        {
            Emulator(true);
            AsCustomer();
            Assert.Equal(HttpStatusCode.NoContent, await Post("PickFromList", "{\"Entities\":[{\"LocationId\":\"L1\",\"ItemId\":\"I1\",\"Quantity\":1}]}"));
            Assert.Contains(ShopFloor.Requests, x => x.StartsWith("GET /StockDailyUse/StockLocationViews('L1')"));
            Assert.True(ShopFloor.WaitFor("/Notifications/NotifyLocationOpened", 10000));
            Assert.True(ShopFloor.WaitFor("/Notifications/NotifyLocationClosed", 10000));
            Assert.Contains(ShopFloor.Requests, x => x.StartsWith("POST /StockDailyUse/Logs/CreateVendingMachineEvent"));

            Assert.Equal(HttpStatusCode.NoContent, await Post("CancelPickMany", "[{\"LocationId\":\"L1\",\"ItemId\":\"I1\"}]"));
        }

        [Fact(Timeout = 30000)]
        public async Task LocationAndMachineJobs_WithEmulator_Answer()
        {
            Emulator(true);
            AsCustomer();
            Assert.Equal(HttpStatusCode.NoContent, await Get("ShowLocationControlled?locationId=L1"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("ReopenLocationControlled?locationId=L1"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("Lock?locationId=L1"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("LockMachine?storageDeviceId=S1&transactionId=1"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("RetrieveDoorStatus?storageDeviceId=S1"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("LocationLightOn?locationId=L1"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("Finish?storageDeviceId=S1&dispose=false"));
        }

        [Fact(Timeout = 40000)]
        public async Task OpenForPick_AgainstMphAvc100Simulator_UnlocksAndWaitsUntilItemTaken()
        {
            Emulator(false);
            AsCustomer();
            using (var cabinet = new MphAvc100Simulator(19000 + System.Diagnostics.Process.GetCurrentProcess().Id % 1000).Start())
            {
                cabinet.Occupied[3] = true;
                ShopFloor.CabinetAddress = $"127.0.0.1:{cabinet.Port}";
                try
                {
                    Assert.Equal(HttpStatusCode.NoContent, await Post("PickFromList", "{\"Entities\":[{\"LocationId\":\"L1\",\"ItemId\":\"I1\",\"Quantity\":1}]}"));
                    var end = DateTime.UtcNow.AddSeconds(20);
                    while (cabinet.Occupied[3] && DateTime.UtcNow < end) await Task.Delay(100);
                    Assert.False(cabinet.Occupied[3]);
                }
                finally
                {
                    ShopFloor.CabinetAddress = "127.0.0.1:1";
                    VendingAdaptersCache.Instance.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Rules the jobs rest on: one adapter per machine key, and the emulator's event order.
    /// </summary>
    public class ServiceRuleTests
    {
        private sealed class Recorder : IMachineEventsHandler
        {
            public readonly ConcurrentQueue<EventType> Events = new ConcurrentQueue<EventType>();

            public Task OnEventOccured(VendingMachineEvent e)
            {
                Events.Enqueue(e.EventType);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void AdapterCacheKey_SeparatesCustomerDeviceAndStorageDevice()
        {
            var key = AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 1, "D1", "S1");
            Assert.Equal(key, AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 1, "D1", "S1"));
            Assert.NotEqual(key, AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 2, "D1", "S1"));
            Assert.NotEqual(key, AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 1, "D2", "S1"));
            Assert.NotEqual(key, AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 1, "D1", "S2"));
            Assert.NotEqual(key, AdapterFactory.GetAdapterKey(AdapterType.HanelLift, 1, "D1", "S1"));
        }

        private static VendingMachineRequest DrawerPick() => VendingMachineRequest.Create((int)AdapterType.MphAvc100, new DeviceInfo { CustomerId = 1, DeviceId = "D1", StorageDeviceId = "S1" },
            OperationType.PickMany, pickLocations: new[] { new PickItemLocation { LocationId = "L1", Location = "3", ItemId = "I1", Quantity = 1 } });

        private static bool WaitCount(Recorder recorder, int count)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (recorder.Events.Count < count && DateTime.UtcNow < end) Thread.Sleep(20);
            return recorder.Events.Count >= count;
        }

        [Fact]
        public void Emulator_DrawerPick_OpensClosesThenFinishes_AndALockTimesItOut()
        {
            VendingMachinesSettings.Instance.EmulatorWaitLocationUnlockedTimeout = 100;
            VendingMachinesSettings.Instance.EmulatorWaitLocationOpenedTimeout = 100;
            VendingMachinesSettings.Instance.EmulatorWaitLocationClosedTimeout = 1500;

            var done = new Recorder();
            MachineEmulator.RunForOperation(OperationType.PickMany, DrawerPick(), done);
            Assert.True(WaitCount(done, 3));
            Assert.Equal(new[] { EventType.LocationOpened, EventType.LocationClosed, EventType.Finish }, done.Events.Take(3).ToArray());

            var locked = new Recorder();
            MachineEmulator.RunForOperation(OperationType.PickMany, DrawerPick(), locked);
            Assert.True(WaitCount(locked, 2));
            MachineEmulator.RunForOperation(OperationType.LockLocation, DrawerPick(), locked);
            Assert.True(WaitCount(locked, 3));
            Assert.Equal(new[] { EventType.LocationOpened, EventType.LocationClosed, EventType.TimedOut }, locked.Events.ToArray());
        }
    }
}
