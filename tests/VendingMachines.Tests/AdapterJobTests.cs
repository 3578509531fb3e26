using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using TorvaNia.VendingMachines.Adapters.Kardex;
using TorvaNia.VendingMachines.Adapters.ModulaLift;
using VendingMachines.Simulators;
using Xunit;

namespace VendingMachines.Tests
{
    /// <summary>
    /// Kardex adapter paths against its simulator on 127.0.0.1 that the module's Kardex job (pick, then lock while waiting;
    /// SimulatorJobTests) doesn't take: the operator's confirmation and the operator timeout; and the Modula lift's
    /// ShowModule.
    /// </summary>
    public class AdapterJobTests
    {
        [Fact(Timeout = 30000)]
        public async Task Kardex_Pick_TrayArrives_OperatorConfirms()
        {
            // Port 0 lets the simulator take a free port, and Port reports the one it got.
            using (var kardex = (KardexSimulator)new KardexSimulator(0).Start())
            using (var harness = new AdapterHarness(new KardexAdapter(), kardex.Port))
            {
                Assert.True(harness.Initialized);

                // PickMany blocks until the operator step ends, so it runs in Task.Run, bounded by
                // Within's 15 s.
                Assert.True(AdapterHarness.Within(Task.Run(() => harness.Adapter.PickMany(AdapterHarness.Pick("A1:4:2-3:10-20")))));

                Assert.Contains(EventType.OpenLocationRequestCommandAccepted, harness.Events);
                Assert.DoesNotContain(EventType.OpenLocationRequestFailed, harness.Events);
                // The simulator must have received a request starting "0|" that carries the A1 and
                // 4 parts of the location.
                Assert.Contains(kardex.Received, x => x.StartsWith("0|") && x.Contains("|A1|4|"));
            }
        }

        [Fact(Timeout = 30000)]
        public async Task Kardex_OperatorTimeoutOnMachine_ReportsOpenLocationFailed()
        {
            // PickMany still returns true when the operator times out. The failure shows only as
            // an event.
            using (var kardex = (KardexSimulator)new KardexSimulator(0) { OperatorTimesOut = true }.Start())
            using (var harness = new AdapterHarness(new KardexAdapter(), kardex.Port))
            {
                Assert.True(AdapterHarness.Within(Task.Run(() => harness.Adapter.PickMany(AdapterHarness.Pick("A1:4")))));

                Assert.Contains(EventType.OpenLocationRequestFailed, harness.Events);
                // After a failed open, the tray is never reported locked.
                Assert.DoesNotContain(EventType.SetMachineTrayLocked, harness.Events);
            }
        }

        [Fact(Timeout = 30000)]
        public async Task ModulaLift_ShowModule_BringsTheTray_AndReportsItShown()
        {
            using (var modula = (ModulaLiftSimulator)new ModulaLiftSimulator(0).Start())
            using (var harness = new AdapterHarness(new ModulaLiftAdapter(), modula.Port))
            {
                Assert.True(harness.Initialized);

                Assert.True(AdapterHarness.Within(Task.Run(() => harness.Adapter.PerformOperation(OperationType.ShowModule, AdapterHarness.Pick(null, columnId: "1;5")))));

                // The simulator reports the tray at position 1005 for column id "1;5".
                Assert.Equal(1005, modula.TrayAtPosition);
                Assert.Contains(EventType.ModuleShown, harness.Events);
                Assert.DoesNotContain(EventType.Exception, harness.Events);
            }
        }
    }
}
