using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines.Services;
using Newtonsoft.Json.Linq;
using Xunit;
using Action = Eldatix.TorvaNia.Events.Contracts.DailyUse.VendingMachineEventType;

namespace VendingMachines.Tests
{
    /// <summary>
    /// One shop-floor server and one running vending module for all module tests.
    /// </summary>
    public sealed class ModuleFixture : IDisposable
    {
        /// <summary>
        /// A collection fixture shares this server and module across all classes in "module", and
        /// xUnit runs that collection's tests one at a time.
        /// </summary>
        internal readonly ShopFloorServer ShopFloor = new ShopFloorServer();
        internal readonly VendingModule Module;
        internal readonly HttpClient Api;

        public ModuleFixture()
        {
            Module = new VendingModule(ShopFloor);
            // The API client carries a token issued by this shop floor. Requests without a valid
            // one are rejected (see the last test).
            Api = Module.Client(ShopFloor.IssueToken());
        }

        public void Dispose()
        {
            // The cached adapters go first, then the module, then the shop floor it was built on.
            VendingAdaptersCache.Instance.Dispose();
            Module.Dispose();
            ShopFloor.Dispose();
        }
    }

    /// <summary>
    /// The name must match the [Collection("module")] on the test classes.
    /// </summary>
    [CollectionDefinition("module")]
    public class ModuleCollection : ICollectionFixture<ModuleFixture>
    {
    }

    /// <summary>
    /// The vending jobs over HTTP on the running module, with the built-in emulator in place of the machines.
    /// Each job answers and records its vending event (Action) with the shop floor; machine events of the
    /// emulator reach the notifications.
    /// </summary>
    [Collection("module")]
    public class ModuleJobTests
    {
        private readonly ModuleFixture _m;

        public ModuleJobTests(ModuleFixture fixture)
        {
            _m = fixture;
            // Settings are process-wide, and xUnit builds a new instance for every test, so each
            // test turns the emulator on before it runs.
            VendingMachinesSettings.Instance.IsEmulatorEnabled = true;
        }

        private async Task<HttpStatusCode> Get(string action) => (await _m.Api.GetAsync(action).ConfigureAwait(false)).StatusCode;

        private async Task<HttpStatusCode> Post(string action, string json)
            => (await _m.Api.PostAsync(action, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false)).StatusCode;

        /// <summary>
        /// Waits for the vending event of the action recorded with the shop floor (with the location, where given).
        /// </summary>
        private bool Recorded(Action action, string locationId = null, int timeoutMs = 2000)
        {
            // Requests are recorded as "METHOD path-and-query body". The space after the path
            // makes it an exact match, not a prefix match.
            return _m.ShopFloor.WaitFor(x =>
            {
                if (!x.StartsWith("POST /StockDailyUse/Logs/CreateVendingMachineEvent ")) return false;
                // The JSON body starts at the first '{'.
                var e = JObject.Parse(x.Substring(x.IndexOf('{')));
                // Action is compared by its numeric value.
                return (int)e["Action"] == (int)action && (locationId == null || (string)e["StockLocationId"] == locationId);
            }, timeoutMs);
        }

        /// <summary>
        /// The space after the name keeps, for example, "NotifyLocationOpened" from matching a
        /// longer notification name.
        /// </summary>
        private bool Notified(string notification, string text) => _m.ShopFloor.WaitFor(x => x.StartsWith("POST /DailyUseNotification/Notifications/" + notification + " ") && x.Contains(text));

        [Fact(Timeout = 30000)]
        public async Task InitializeMachines_FetchesTheDevicesStorageDevices()
        {
            Assert.Equal(HttpStatusCode.NoContent, await Post("InitializeMachines", "{\"CustomerId\":1,\"DeviceId\":\"Device1\"}"));
            // The filter is matched unescaped, with its spaces and quotes.
            Assert.True(_m.ShopFloor.WaitFor(x => x.StartsWith("GET /StockDailyUse/StorageDeviceViews?$filter=((DeviceId eq 'Device1')) ")));
        }

        [Fact(Timeout = 60000)]
        public async Task OpenForPickWithdrawFillInventoryReturnRestockServiceTransferAdjustment_OpenTheLocation()
        {
            // Several jobs share an action, so a per-job location id is what ties each record to
            // its job.
            var jobs = new[]
            {
                ("PickFromList", Action.Pick), ("WithdrawFromList", Action.Pick), ("OpenForFill", Action.Open), ("OpenForInventory", Action.Open),
                ("OpenForReturn", Action.Return), ("OpenForRestock", Action.Restock), ("OpenForWithdrawForService", Action.Pick),
                ("OpenForWithdrawForTransfer", Action.Pick), ("OpenForAdjustment", Action.Open)
            };
            foreach (var (job, action) in jobs)
            {
                // The fixture and its recorded requests outlive each test, so the prefix and job
                // name keep this location from matching other tests.
                var location = "L_" + job;
                Assert.Equal(HttpStatusCode.NoContent, await Post(job, "{\"Entities\":[{\"LocationId\":\"" + location + "\",\"ItemId\":\"I1\",\"Quantity\":1}]}"));
                Assert.True(Recorded(action, location), job);
                Assert.True(Notified("NotifyLocationOpened", location), job);
            }
        }

        [Fact(Timeout = 30000)]
        public async Task CancelsOfTheOpenJobs_AreRecorded()
        {
            var cancels = new[]
            {
                ("CancelPickMany", Action.CancelPickMany), ("CancelWithdrawMany", Action.CancelWithdrawMany), ("CancelOpenForFill", Action.CloseReopen),
                ("CancelOpenForInventory", Action.CloseReopen), ("CancelOpenForReturn", Action.CloseReopen), ("CancelOpenForRestock", Action.CloseReopen),
                ("CancelOpenForAdjustment", Action.CloseReopen)
            };
            foreach (var (job, action) in cancels)
            {
                var location = "C_" + job;
                // Cancels post a bare array, while the open jobs wrap theirs in "Entities".
                Assert.Equal(HttpStatusCode.NoContent, await Post(job, "[{\"LocationId\":\"" + location + "\",\"ItemId\":\"I1\"}]"));
                Assert.True(Recorded(action, location), job);
            }
        }

        [Fact(Timeout = 30000)]
        public async Task ShowReopenAndLockALocation_AndLockTheMachine()
        {
            Assert.Equal(HttpStatusCode.NoContent, await Get("ShowLocationControlled?locationId=LS"));
            Assert.True(Recorded(Action.Open, "LS"));
            Assert.True(Notified("NotifyLocationOpened", "LS"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("ReopenLocationControlled?locationId=LR"));
            Assert.True(Recorded(Action.OpenReopen, "LR"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("Lock?locationId=LL"));
            Assert.True(Recorded(Action.CloseReopen, "LL"));
            // Locking the machine is recorded without a location, so any LockAllMachine record
            // satisfies the wait.
            Assert.Equal(HttpStatusCode.NoContent, await Get("LockMachine?storageDeviceId=S1&transactionId=1"));
            Assert.True(Recorded(Action.LockAllMachine));
        }

        [Fact(Timeout = 30000)]
        public async Task DoorStatusTrackingAndCancel_DoorAndRollerShutter()
        {
            Assert.Equal(HttpStatusCode.NoContent, await Get("RetrieveDoorStatus?storageDeviceId=S1"));
            Assert.True(Recorded(Action.RetrieveDoorStatus));
            // The TrackDoorStatus record is only checked after the cancel has also returned.
            Assert.Equal(HttpStatusCode.NoContent, await Get("TrackDoorStatus?storageDeviceId=S1&transactionId=1"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("CancelTrackDoorStatus?storageDeviceId=S1&transactionId=1"));
            Assert.True(Recorded(Action.TrackDoorStatus));
            Assert.Equal(HttpStatusCode.NoContent, await Get("OpenDoor?storageDeviceId=S1"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("CancelOpenDoor?storageDeviceId=S1"));
            Assert.Equal(HttpStatusCode.NoContent, await Get("OpenRolo?storageDeviceId=S1"));
            Assert.True(Recorded(Action.OpenRolo));
            Assert.Equal(HttpStatusCode.NoContent, await Get("CancelOpenRolo?storageDeviceId=S1"));
            // An unknown storage device is a bad request, not a silent no-op.
            Assert.Equal(HttpStatusCode.BadRequest, await Get("OpenDoor?storageDeviceId=NONE"));
        }

        [Fact(Timeout = 30000)]
        public async Task LocationAndPositionLights_AndShowModule()
        {
            // ShowModule looks the module up on the shop floor, so M1 is registered first with its
            // device.
            _m.ShopFloor.StorageModules["M1"] = "{\"Id\":\"M1\",\"Address\":\"3\",\"StorageDeviceId\":\"S1\",\"StorageDevice\":{\"Manufacturer\":\"HanelLift\",\"SerialNumber\":\"7\",\"BoxNumber\":1}}";
            Assert.Equal(HttpStatusCode.NoContent, await Get("LocationLightOn?locationId=LO"));
            Assert.True(Recorded(Action.LocationLightOn, "LO"));
            Assert.Equal(HttpStatusCode.NoContent, await Post("PositionLightOn", "{\"StorageDeviceId\":\"S1\",\"Positions\":[1,2]}"));
            Assert.True(Recorded(Action.PositionLightOn));
            Assert.Equal(HttpStatusCode.NoContent, await Get("ShowModule?storageModuleId=M1&transactionId=1"));
            Assert.True(Recorded(Action.ShowModule));
        }

        [Fact(Timeout = 30000)]
        public async Task RescanAndUpdateConfiguration()
        {
            Assert.Equal(HttpStatusCode.NoContent, await Post("RescanConfiguration", "{\"StorageDeviceId\":\"S1\",\"StorageModules\":[\"M1\"]}"));
            // UpdateConfiguration answers 200 rather than 204, and it queries the device views by
            // both device id and storage device id.
            Assert.Equal(HttpStatusCode.OK, await Post("UpdateConfiguration", "{\"CustomerId\":1,\"DeviceId\":\"Device2\",\"StorageDeviceId\":\"S1\",\"Modules\":[]}"));
            Assert.Contains(_m.ShopFloor.Requests, x => x.StartsWith("GET /StockDailyUse/StorageDeviceViews?$filter=((DeviceId eq 'Device2') and (Id eq 'S1')) "));
        }

        [Fact(Timeout = 30000)]
        public async Task ActionRequiredAndDone_ThenFinish()
        {
            // Finish resolves H1 through the shop floor, so H1 must exist before the call.
            _m.ShopFloor.StorageDevices["H1"] = ShopFloorServer.Device("H1", "HanelLift", "127.0.0.1:1");
            // The body is a bare JSON string, not an object.
            Assert.Equal(HttpStatusCode.NoContent, await Post("ActionRequired?storageDeviceId=S1", "\"Remove the tray\""));
            Assert.True(Recorded(Action.ActionRequired));
            Assert.Equal(HttpStatusCode.NoContent, await Get("ActionDone?storageDeviceId=S1"));
            Assert.True(Recorded(Action.ActionDone));
            Assert.Equal(HttpStatusCode.NoContent, await Get("Finish?storageDeviceId=H1&dispose=true"));
            Assert.True(Recorded(Action.Finish));
        }

        [Fact(Timeout = 30000)]
        public async Task AJobWithoutAValidShopFloorToken_DoesNotRun()
        {
            using (var foreignKey = new RSACryptoServiceProvider(2048))
            {
                // Both a missing token and one signed with another key must be refused.
                foreach (var token in new[] { null, _m.ShopFloor.IssueToken(signingKey: foreignKey) })
                using (var client = _m.Module.Client(token))
                {
                    // A fresh location per token keeps records from other tests or from the first
                    // pass from matching.
                    var location = "U" + Guid.NewGuid().ToString("N");
                    Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("Lock?locationId=" + location)).StatusCode);
                    var initialize = await client.PostAsync("InitializeMachines", new StringContent("{\"CustomerId\":1,\"DeviceId\":\"" + location + "\"}", Encoding.UTF8, "application/json"));
                    Assert.Equal(HttpStatusCode.Unauthorized, initialize.StatusCode);
                    // A zero timeout checks once, without waiting.
                    Assert.False(Recorded(Action.CloseReopen, location, 0));
                    // Nothing carrying this location may reach the shop floor within 500 ms, so
                    // the refused jobs made no calls.
                    Assert.False(_m.ShopFloor.WaitFor(x => x.Contains(location), 500));
                }
            }
        }
    }
}
