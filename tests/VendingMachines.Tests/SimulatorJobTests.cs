using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Lista.Lec;
using Lista.LecLibrary;
using TorvaNia.VendingMachines.Adapters.Lista;
using TorvaNia.VendingMachines.Adapters.Lista2023;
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
            // Every test here constructs with the emulator off, so the module drives the
            // simulators instead of emulating.
            _m = fixture;
            VendingMachinesSettings.Instance.IsEmulatorEnabled = false;
        }

        private async Task<HttpStatusCode> Get(string action) => (await _m.Api.GetAsync(action).ConfigureAwait(false)).StatusCode;

        /// <summary>
        /// The body is built by concatenation, so locationId is inserted without JSON escaping.
        /// </summary>
        private async Task<HttpStatusCode> Pick(string locationId)
            => (await _m.Api.PostAsync("PickFromList", new StringContent("{\"Entities\":[{\"LocationId\":\"" + locationId + "\",\"ItemId\":\"I1\",\"Quantity\":1}]}", Encoding.UTF8, "application/json")).ConfigureAwait(false)).StatusCode;

        /// <summary>
        /// Registers the storage device and one stock location named id + "-L", which the pick and
        /// lock calls refer to.
        /// </summary>
        private void Device(string id, string manufacturer, int port, string location, string serialNumber = "SN1", int boxNumber = 0)
        {
            _m.ShopFloor.StorageDevices[id] = ShopFloorServer.Device(id, manufacturer, $"127.0.0.1:{port}", serialNumber, boxNumber);
            _m.ShopFloor.Locations[id + "-L"] = ShopFloorServer.Location(id + "-L", id, manufacturer, location);
        }

        private static bool Until(Func<bool> condition, int timeoutMs = 15000) => SpinWait.SpinUntil(condition, timeoutMs);

        /// <summary>
        /// Depends on the location JSON containing "CommunicationPort":0 exactly; otherwise Replace
        /// changes nothing and the port stays 0.
        /// </summary>
        private void Location(string id, string storageDeviceId, string manufacturer, short comPort, string fields)
            => _m.ShopFloor.Locations[id] = ShopFloorServer.Location(id, storageDeviceId, manufacturer, fields).Replace("\"CommunicationPort\":0", "\"CommunicationPort\":" + comPort);

        // lec.dll, lec-library_x86.dll and the Jet OLEDB provider are not here: the module's start chose their stand-ins.
        [Fact(Timeout = 40000)]
        public async Task Lista_PickEndsWhenTheCompartmentIsClosed_ThenTheNextOneUnlocks()
        {
            if (VendingMachinesSettings.Instance.Lista == null)
                VendingMachinesSettings.Instance.Lista = new VendingMachinesSettings.ListaSettings();
            var lec = (LecController)LecLibrary.StandIn;
            Device("LISTA", "Lista", 0, "\"Address\":\"7\",\"IsAddressControlled\":false,\"Z\":2");
            Location("LISTA-L", "LISTA", "Lista", 3, "\"Address\":\"7\",\"IsAddressControlled\":false,\"Z\":2");
            Location("LISTA-L2", "LISTA", "Lista", 3, "\"Address\":\"7\",\"IsAddressControlled\":false,\"Z\":3");
            // Counts status polls of port 3, address 7, Z 2, the compartment the first pick
            // unlocks.
            int Polls() => lec.Calls.ToArray().Count(x => x == "GetStatus 3/7/2");

            Assert.Equal(HttpStatusCode.NoContent, await Pick("LISTA-L"));
            Assert.True(Until(() => lec.Calls.Contains("Unlock 3/7/2")));
            // The operator opens and closes it; once it is locked again the adapter stops watching it.
            Assert.True(Until(() => { var polls = Polls(); Thread.Sleep(600); return polls > 2 && Polls() == polls; }));
            // The second compartment, Z 3 on the same address, must still unlock after the first
            // pick ended.
            Assert.Equal(HttpStatusCode.NoContent, await Pick("LISTA-L2"));
            Assert.True(Until(() => lec.Calls.Contains("Unlock 3/7/3")));
        }

        [Fact(Timeout = 60000)]
        public async Task Lista2023_PickBeforeTheRescanIsRefused_AfterItTheDrawerAndCompartmentOpenAndCloseAgain()
        {
            var cabinet = (LecCabinet)LECLibraryFacade.StandIn;
            Device("LISTA2023", "Lista2023", 11574, "\"Address\":\"2\",\"IsAddressControlled\":false,\"Y\":3");

            // The request is accepted, but the operation fails asynchronously while discovery is
            // still running.
            Assert.Equal(HttpStatusCode.NoContent, await Pick("LISTA2023-L"));
            Assert.True(_m.ShopFloor.WaitFor(x => x.Contains("OperationFailedDiscoveryInProcess")));
            Assert.Equal(HttpStatusCode.NoContent, (await _m.Api.PostAsync("RescanConfiguration", new StringContent("{\"StorageDeviceId\":\"LISTA2023\"}", Encoding.UTF8, "application/json"))).StatusCode);
            // The adapter looks at the discovered cabinet after 3 s.
            await Task.Delay(5000);
            Assert.Equal(HttpStatusCode.NoContent, await Pick("LISTA2023-L"));
            Assert.True(Until(() => cabinet.Calls.Contains("Unlock 2/3")));
            // The pick is complete only when the compartment is locked again, drawer 2's LED is
            // off and the drawer is closed.
            Assert.True(Until(() => cabinet.Calls.Contains("Lock 2/3") && cabinet.DrawerLedColour(2) == 0 && !cabinet.IsDrawerOpen(2)));
            Assert.True(cabinet.IsCompartmentLocked(2, 3));
        }

        [Fact(Timeout = 90000)]
        public async Task NorteTor_Rescan_WritesTheLayoutOfTheCabinetTheControlProgramServes()
        {
            // A fresh folder per run, with a data subfolder and an empty mdb file, keeps the
            // written layout files apart from earlier runs.
            var folder = Path.Combine(Path.GetTempPath(), "ask-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            File.WriteAllText(Path.Combine(folder, "ASK_askcontrol.mdb"), string.Empty);
            NorteTorSettings.Instance.IsTest = false;
            NorteTorSettings.Instance.AskControlVersion = NorteTorSettings.Instance.AskGuardVersion = new[] { "3.1.1.0" };
            // The {0} placeholder in the path is kept as is.
            NorteTorSettings.Instance.LocationConfigPath = Path.Combine(folder, "data", "location{0}.csv");
            using (var control = new AskControlSimulator(0, NorteTorSettings.Instance.LocationConfigPath))
            {
                control.Start();
                Device("NORTETOR", "NorteTor", control.Port, "\"X\":1,\"Z\":2", boxNumber: 1);

                Assert.Equal(HttpStatusCode.NoContent, (await _m.Api.PostAsync("RescanConfiguration", new StringContent("{\"StorageDeviceId\":\"NORTETOR\"}", Encoding.UTF8, "application/json"))).StatusCode);
                Assert.True(_m.ShopFloor.WaitFor(x => x.Contains("NotifyRescanConfigurationFinished"), 60000));
                // The written ssbox.csv must match these lines exactly, including padding.
                Assert.Equal(new[] { "1", "1;1;0101;   12.50;    3.00;2;   40.00;   60.00;1", "1;1;0102;   12.50;    3.00;2;   40.00;   60.00;1", "1;1;0201;   12.50;    3.00;2;   40.00;   60.00;1" },
                    File.ReadAllLines(Path.Combine(folder, "data", "ssbox.csv")));
            }
        }

        [Fact(Timeout = 40000)]
        public async Task HanelLift_PickFetchesTheShelf_LockEndsIt_FinishStoresTheShelf()
        {
            // Port 0 lets the simulator take a free port; the device is registered with the port
            // it reports.
            using (var lift = (HanelLiftSimulator)new HanelLiftSimulator(0).Start())
            {
                Device("HANEL", "HanelLift", lift.Port, "\"SerialNumber\":\"7\",\"Address\":\"3\",\"BoxNumber\":1,\"TrayWidth\":600,\"TrayDepth\":400,\"X\":100,\"Y\":50,\"Dimension\":{\"X\":40,\"Y\":30},\"Offset\":null,\"Scale\":null", "7", 1);

                Assert.Equal(HttpStatusCode.NoContent, await Pick("HANEL-L"));
                // The shelf in the access point must match the location's Address, 3.
                Assert.True(Until(() => lift.ShelfInAccessPoint == 3));
                Assert.Equal(HttpStatusCode.NoContent, await Get("Lock?locationId=HANEL-L"));
                Assert.Equal(HttpStatusCode.NoContent, await Get("Finish?storageDeviceId=HANEL&dispose=true"));
                // Finish with dispose=true must send the shelf back, leaving the access point
                // empty.
                Assert.True(Until(() => lift.ShelfInAccessPoint == 0));
            }
        }

        // The stock service writes a Kardex compartment "opening:tray:width-depth:x-y-z:dimX-dimY-dimZ:offsetX-offsetY:scaleX-scaleY".
        [Fact(Timeout = 40000)]
        public async Task Kardex_PickCallsTheTray_LockCancelsItOnTheMachine()
        {
            // With AutoConfirm off the tray call stays open on the machine, so the Lock has a
            // running call to cancel.
            using (var kardex = (KardexSimulator)new KardexSimulator(0) { AutoConfirm = false }.Start())
            {
                Device("KARDEX", "KardexShuttleXP", kardex.Port, "\"OpeningAddress\":\"A1\",\"Address\":\"4\",\"TrayWidth\":600,\"TrayDepth\":400,\"X\":1,\"Y\":2,\"Z\":3,\"Dimension\":{\"X\":10,\"Y\":20},\"Offset\":null,\"Scale\":null");

                Assert.Equal(HttpStatusCode.NoContent, await Pick("KARDEX-L"));
                // The call line starts with "0|" and carries opening A1 and tray 4.
                Assert.True(Until(() => kardex.Received.ToArray().Any(x => x.StartsWith("0|") && x.Contains("|A1|4|"))));
                Assert.Equal(HttpStatusCode.NoContent, await Get("Lock?locationId=KARDEX-L"));
                // The Lock must produce a "53|" line for opening A1 on the machine.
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
                // Gives the adapter time to start waiting for the confirmation before Finish
                // arrives.
                await Task.Delay(500);
                Assert.Equal(HttpStatusCode.NoContent, await Get("Finish?storageDeviceId=MODULA&dispose=true"));
                Assert.True(Until(() => modula.TrayAtPosition == 0));
                // The confirmed pick ends (laser off after the return) and no error is reported.
                Assert.True(Until(() => modula.Received.ToArray().SkipWhile(x => !x.Contains("|RETURN|")).Any(x => x.Contains("|LASER_OFF"))));
                // No report for this location within 1 s; a report here would mean the pick ended
                // in error.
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
                // The sequence ends with LOF as the last line received, allowed up to 20 s.
                Assert.True(Until(() => autoCrib.Received.ToArray().LastOrDefault() == "LOF", 20000));
            }
        }

        [Fact(Timeout = 40000)]
        public async Task MphAvc100_PickUnlocksTheCabinet_UntilTheItemIsTaken()
        {
            using (var cabinet = new MphAvc100Simulator(CDModuleRunner.FreePort()).Start())
            {
                // Compartment 3 matches the location's Z; the pick ends only when the simulated
                // item is taken.
                cabinet.Occupied[3] = true;
                Device("MPH", "MphAvc100", cabinet.Port, "\"Address\":\"\",\"Z\":3");

                Assert.Equal(HttpStatusCode.NoContent, await Pick("MPH-L"));
                Assert.True(Until(() => !cabinet.Occupied[3]));
            }
        }
    }
}
