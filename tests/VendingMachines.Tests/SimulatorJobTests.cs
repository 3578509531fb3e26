using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using VendingMachines.Simulators;
using Xunit;
using TestSupport;

namespace VendingMachines.Tests
{
    /// <summary>
    /// One job per device over HTTP on the running module with the emulator off: the module looks the
    /// storage device and stock location up at the shop floor and drives the device simulator on 127.0.0.1.
    /// </summary>
    [Collection("module")]
    public class SimulatorJobTests
    {
        private readonly ModuleFixture _m;

        public SimulatorJobTests(ModuleFixture fixture)
        {
            _m = fixture;
            VendingMachinesSettings.Instance.IsEmulatorEnabled = false;
        }

        private async Task<HttpStatusCode> Get(string action) => (await _m.Api.GetAsync(action).ConfigureAwait(false)).StatusCode;

        private async Task<HttpStatusCode> Pick(string locationId)
            => (await _m.Api.PostAsync("PickFromList", new StringContent("{\"Entities\":[{\"LocationId\":\"" + locationId + "\",\"ItemId\":\"I1\",\"Quantity\":1}]}", Encoding.UTF8, "application/json")).ConfigureAwait(false)).StatusCode;

        private void Device(string id, string manufacturer, int port, string location, string serialNumber = "SN1", int boxNumber = 0)
        {
            _m.ShopFloor.StorageDevices[id] = ShopFloorServer.Device(id, manufacturer, $"127.0.0.1:{port}", serialNumber, boxNumber);
            _m.ShopFloor.Locations[id + "-L"] = ShopFloorServer.Location(id + "-L", id, manufacturer, location);
        }

        private static bool Until(Func<bool> condition, int timeoutMs = 15000) => SpinWait.SpinUntil(condition, timeoutMs);

        [Fact(Timeout = 40000)]
        public async Task HanelLift_PickFetchesTheShelf_LockEndsIt_FinishStoresTheShelf()
        {
            using (var lift = (HanelLiftSimulator)new HanelLiftSimulator(0).Start())
            {
                Device("HANEL", "HanelLift", lift.Port, "\"SerialNumber\":\"7\",\"Address\":\"3\",\"BoxNumber\":1,\"TrayWidth\":600,\"TrayDepth\":400,\"X\":100,\"Y\":50,\"Dimension\":{\"X\":40,\"Y\":30},\"Offset\":null,\"Scale\":null", "7", 1);

                Assert.Equal(HttpStatusCode.NoContent, await Pick("HANEL-L"));
                Assert.True(Until(() => lift.ShelfInAccessPoint == 3));
                Assert.Equal(HttpStatusCode.NoContent, await Get("Lock?locationId=HANEL-L"));
                Assert.Equal(HttpStatusCode.NoContent, await Get("Finish?storageDeviceId=HANEL&dispose=true"));
                Assert.True(Until(() => lift.ShelfInAccessPoint == 0));
            }
        }

        // The stock service writes a Kardex compartment "opening:tray:width-depth:x-y-z:dimX-dimY-dimZ:offsetX-offsetY:scaleX-scaleY".
        [Fact(Timeout = 40000)]
        public async Task Kardex_PickCallsTheTray_LockCancelsItOnTheMachine()
        {
            using (var kardex = (KardexSimulator)new KardexSimulator(0) { AutoConfirm = false }.Start())
            {
                Device("KARDEX", "KardexShuttleXP", kardex.Port, "\"OpeningAddress\":\"A1\",\"Address\":\"4\",\"TrayWidth\":600,\"TrayDepth\":400,\"X\":1,\"Y\":2,\"Z\":3,\"Dimension\":{\"X\":10,\"Y\":20},\"Offset\":null,\"Scale\":null");

                Assert.Equal(HttpStatusCode.NoContent, await Pick("KARDEX-L"));
                Assert.True(Until(() => kardex.Received.ToArray().Any(x => x.StartsWith("0|") && x.Contains("|A1|4|"))));
                Assert.Equal(HttpStatusCode.NoContent, await Get("Lock?locationId=KARDEX-L"));
                Assert.True(Until(() => kardex.Received.ToArray().Any(x => x.StartsWith("53|") && x.Contains("|A1|"))));
            }
        }

        [Fact(Timeout = 40000)]
        public async Task ModulaLift_PickCallsTheTray_FinishReturnsIt()
        {
            using (var modula = (ModulaLiftSimulator)new ModulaLiftSimulator(0).Start())
            {
                Device("MODULA", "ModulaLift", modula.Port, "\"OpeningAddress\":\"1\",\"Address\":\"5\",\"TrayWidth\":800,\"TrayDepth\":600,\"X\":100,\"Y\":200,\"Dimension\":{\"X\":40,\"Y\":60},\"Offset\":null,\"Scale\":null", boxNumber: 1);

                Assert.Equal(HttpStatusCode.NoContent, await Pick("MODULA-L"));
                Assert.True(Until(() => modula.TrayAtPosition == 1005));
                // The operator finishes once the tray is shown (LED bar lit) and the adapter waits for the confirmation.
                Assert.True(Until(() => modula.Received.ToArray().Any(x => x.Contains("|LEDBAR_LIGHT|"))));
                await Task.Delay(500);
                Assert.Equal(HttpStatusCode.NoContent, await Get("Finish?storageDeviceId=MODULA&dispose=true"));
                Assert.True(Until(() => modula.TrayAtPosition == 0));
                // The confirmed pick ends (laser off after the return) and no error is reported.
                Assert.True(Until(() => modula.Received.ToArray().SkipWhile(x => !x.Contains("|RETURN|")).Any(x => x.Contains("|LASER_OFF"))));
                Assert.False(_m.ShopFloor.WaitFor(x => x.Contains("\"Action\":19,") && x.Contains("MODULA-L"), 1000));
            }
        }

        [Fact(Timeout = 40000)]
        public async Task AutoCribVX1000_ShowLocation_FetchesLightsAndLocksAfterTheDoorCloses()
        {
            using (var autoCrib = (AutoCribSimulator)new AutoCribSimulator(0).Start())
            {
                Device("AUTOCRIB", "AutoCribVX1000", autoCrib.Port, "\"Address\":\"\",\"X\":\"11\",\"Y\":1,\"Z\":1,\"Dimension\":{\"X\":70,\"Y\":105}");

                Assert.Equal(HttpStatusCode.NoContent, await Get("ShowLocationControlled?locationId=AUTOCRIB-L"));
                Assert.True(Until(() => autoCrib.Received.ToArray().Any(x => x.StartsWith("FET "))));
                Assert.True(Until(() => autoCrib.Received.ToArray().LastOrDefault() == "LOF", 20000));
            }
        }

        [Fact(Timeout = 40000)]
        public async Task MphAvc100_PickUnlocksTheCabinet_UntilTheItemIsTaken()
        {
            using (var cabinet = new MphAvc100Simulator(CDModuleRunner.FreePort()).Start())
            {
                cabinet.Occupied[3] = true;
                Device("MPH", "MphAvc100", cabinet.Port, "\"Address\":\"\",\"Z\":3");

                Assert.Equal(HttpStatusCode.NoContent, await Pick("MPH-L"));
                Assert.True(Until(() => !cabinet.Occupied[3]));
            }
        }
    }
}
