using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Adapters.MphAvc100;
using TorvaNia.VendingMachines.Adapters.AutoCrib;
using TorvaNia.VendingMachines.Adapters.HanelLift;
using TorvaNia.VendingMachines.Adapters.Kardex;
using TorvaNia.VendingMachines.Adapters.ModulaLift;
using VendingMachines.Simulators;
using Xunit;

namespace VendingMachines.Tests
{
    /// <summary>
    /// One job per device: the adapter drives its simulator on 127.0.0.1 as it would drive the device.
    /// </summary>
    public class AdapterJobTests
    {
        [Fact(Timeout = 30000)]
        public async Task HanelLift_Pick_FetchesShelf_LockEndsWait_FinishStoresShelf()
        {
            using (var lift = (HanelLiftSimulator)new HanelLiftSimulator(0).Start())
            using (var harness = new AdapterHarness(new HanelLiftAdapter(), lift.Port, serialNo: "7"))
            {
                Assert.True(harness.Initialized);

                var pick = Task.Run(() => harness.Adapter.PickMany(AdapterHarness.Pick("7-3:1:600-400:100-50:40-30")));
                Assert.True(harness.WaitFor(EventType.LOCATION_OPENING));
                Assert.Equal(3, lift.ShelfInAccessPoint);

                Assert.True(harness.Adapter.PerformOperation(OperationType.LockCompartment, AdapterHarness.Pick("7-3:1:600-400:100-50:40-30")));
                Assert.True(AdapterHarness.Within(pick));
                Assert.Contains(EventType.LOCATION_LOCKED, harness.Events);

                Assert.True(harness.Adapter.PerformOperation(OperationType.Finish, AdapterHarness.Pick(null, reason: "dispose", columnId: "7;1;3")));
                Assert.True(harness.WaitFor(EventType.FINISH_COMPLETED));
                Assert.Equal(0, lift.ShelfInAccessPoint);
            }
        }

        [Fact(Timeout = 30000)]
        public async Task Kardex_Pick_TrayArrives_OperatorConfirms()
        {
            using (var kardex = (KardexSimulator)new KardexSimulator(0).Start())
            using (var harness = new AdapterHarness(new KardexAdapter(), kardex.Port))
            {
                Assert.True(harness.Initialized);

                Assert.True(AdapterHarness.Within(Task.Run(() => harness.Adapter.PickMany(AdapterHarness.Pick("A1:4:2-3:10-20")))));

                Assert.Contains(EventType.OpenLocationRequestCommandAccepted, harness.Events);
                Assert.DoesNotContain(EventType.OpenLocationRequestFailed, harness.Events);
                Assert.Contains(kardex.Received, x => x.StartsWith("0|") && x.Contains("|A1|4|"));
            }
        }

        [Fact(Timeout = 30000)]
        public async Task Kardex_LockWhileWaiting_CancelsOnMachine_ReportsTrayLocked()
        {
            using (var kardex = (KardexSimulator)new KardexSimulator(0) { AutoConfirm = false }.Start())
            using (var harness = new AdapterHarness(new KardexAdapter(), kardex.Port))
            {
                var pick = Task.Run(() => harness.Adapter.PickMany(AdapterHarness.Pick("A1:4")));
                Assert.True(harness.WaitFor(EventType.OpenLocationRequestCommandAccepted));

                harness.Adapter.PerformOperation(OperationType.LockCompartment, AdapterHarness.Pick("A1:4"));

                Assert.True(AdapterHarness.Within(pick));
                Assert.Contains(EventType.SetMachineTrayLocked, harness.Events);
                Assert.Contains(kardex.Received, x => x.StartsWith("53|") && x.Contains("|A1|"));
            }
        }

        [Fact(Timeout = 30000)]
        public async Task Kardex_OperatorTimeoutOnMachine_ReportsOpenLocationFailed()
        {
            using (var kardex = (KardexSimulator)new KardexSimulator(0) { OperatorTimesOut = true }.Start())
            using (var harness = new AdapterHarness(new KardexAdapter(), kardex.Port))
            {
                Assert.True(AdapterHarness.Within(Task.Run(() => harness.Adapter.PickMany(AdapterHarness.Pick("A1:4")))));

                Assert.Contains(EventType.OpenLocationRequestFailed, harness.Events);
                Assert.DoesNotContain(EventType.SetMachineTrayLocked, harness.Events);
            }
        }

        [Fact(Timeout = 30000)]
        public async Task ModulaLift_Pick_CallsTray_FinishConfirmsAndReturnsTray()
        {
            using (var modula = (ModulaLiftSimulator)new ModulaLiftSimulator(0).Start())
            using (var harness = new AdapterHarness(new ModulaLiftAdapter(), modula.Port))
            {
                Assert.True(harness.Initialized);

                var pick = Task.Run(() => harness.Adapter.PickMany(AdapterHarness.Pick("1-5:800-600:100-200:40-60")));
                Assert.True(harness.WaitFor(EventType.WaitingForCustomerToConfirm));
                Assert.Equal(1005, modula.TrayAtPosition);
                // The wait drops a confirmation given before it starts: the operator finishes a moment later.
                await Task.Delay(500);

                harness.Adapter.PerformOperation(OperationType.Finish, AdapterHarness.Pick(null, reason: "dispose"));

                Assert.True(AdapterHarness.Within(pick));
                Assert.Contains(EventType.Confirmed, harness.Events);
                Assert.Equal(0, modula.TrayAtPosition);
            }
        }

        [Fact(Timeout = 30000)]
        public async Task AutoCribVX1000_OpenLocation_FetchesLightsAndFollowsTheDoor()
        {
            using (var autoCrib = (AutoCribSimulator)new AutoCribSimulator(0).Start())
            using (var harness = new AdapterHarness(new AutoCribVX1000Adapter(), autoCrib.Port))
            {
                Assert.True(harness.Initialized);

                Assert.True(AdapterHarness.Within(Task.Run(() => harness.Adapter.PerformOperation(OperationType.UnlockCompartment, AdapterHarness.Pick("11:1:1-70:105"))), 20000));

                var events = harness.Events;
                Assert.Equal(new[] { EventType.OpenDoorFinished, EventType.DoorOpened, EventType.DoorClosed }, events.Where(x => x != EventType.CustomVendingMessage).ToArray());
                Assert.Contains(autoCrib.Received, x => x.StartsWith("FET "));
                Assert.Equal("LOF", autoCrib.Received.Last());
            }
        }

        [Fact(Timeout = 30000)]
        public async Task MphAvc100_Pick_UnlocksDoor_WaitsUntilItemTaken()
        {
            using (var cabinet = new MphAvc100Simulator(18000 + System.Diagnostics.Process.GetCurrentProcess().Id % 1000).Start())
            using (var harness = new AdapterHarness(new MphAvc100Adapter(), cabinet.Port))
            {
                cabinet.Occupied[3] = true;
                Assert.True(harness.Initialized);

                Assert.True(harness.Adapter.PickMany(AdapterHarness.Pick("3")));

                Assert.True(harness.WaitFor(EventType.LOCKCLOSED, 15000));
                Assert.False(cabinet.Occupied[3]);
                Assert.Contains(EventType.LOCKUNLOCKED, harness.Events);
                Assert.DoesNotContain(EventType.DEVICEERROR, harness.Events);
            }
        }
    }
}
