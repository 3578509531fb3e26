using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines;
using Lantario.AskControl;
using TorvaNia.VendingMachines.Adapters.NorteTor;
using VendingMachines.Simulators;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// Lantario ASK200/ASK600 (NorteTorAdapter) through the vending service: the control-program
    /// stand-ins ASK_askcontrol.exe and ask_guard.exe beside the adapter pass the version check and
    /// are started, the control protocol is answered by AskControlSimulator on 127.0.0.1, and the
    /// layout database by the simulator's positions.
    /// </summary>
    public class NorteTorServiceTests
    {
        /// <summary>
        /// One folder per test run, named with a new GUID and shared by all tests in this class.
        /// Start may therefore run repeatedly against an existing folder.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "ask-" + System.Guid.NewGuid().ToString("N"));

        private static async Task<(AskControlSimulator Control, ServiceHarness Vending)> Start(string storageDeviceId)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "data"));
            // Only an empty file is written. The layout is served through AccessDb.StandIn.
            File.WriteAllText(Path.Combine(Folder, "ASK_askcontrol.mdb"), string.Empty);
            // With IsTest false, the version check and the start of both control programs really
            // run. Both programs must report 3.1.1.0.
            NorteTorSettings.Instance.IsTest = false;
            NorteTorSettings.Instance.AskControlVersion = new[] { "3.1.1.0" };
            NorteTorSettings.Instance.AskGuardVersion = new[] { "3.1.1.0" };
            // {0} is the group number. Group 1 gives location1.csv, the file the simulator below
            // is given.
            NorteTorSettings.Instance.LocationConfigPath = Path.Combine(Folder, "data", "location{0}.csv");
            var control = new AskControlSimulator(0, Path.Combine(Folder, "data", "location1.csv"));
            control.Start();
            AccessDb.StandIn = new AskControlLayout(control.Positions);
            // Built from control.Port after Start, not from the 0 passed to the constructor.
            var address = "127.0.0.1:" + control.Port;
            var vending = new ServiceHarness(storageDeviceId, "Lantario", ipAddress: address);
            await vending.Service.InitializeAsync(vending.Device, 0, address, "SN1", 1, (int)AdapterType.NorteTor, null, InitializeReason.Unspecified);
            // Every test starts from an initialization that raised no failure.
            Assert.DoesNotContain(EventType.Failure, vending.Events);
            return (control, vending);
        }

        [Fact(Timeout = 60000)]
        public Task NorteTor_Pick_IssuesCountsDispensedAndOpensRolo() => Task.Run(async () =>
        {
            var (control, vending) = await Start("S-NorteTor-Pick");
            // Only the simulator is disposed here.
            using (control)
            {
                var location = ServiceHarness.Location("01-02");
                location.Quantity = 3;
                vending.Service.PickMany(0, new[] { location }, (int)AdapterType.NorteTor, DeviceType.LocationControlled, vending.Device, true, "Pick");

                Assert.True(vending.WaitFor(EventType.PickAccepted, 30000), string.Join(",", vending.Events));
                Assert.Equal(3, vending.Last(EventType.OperationFinished).RealQuantity);
                Assert.Equal("L01-02", vending.Last(EventType.OperationFinished).LocationId);
                // The quantity 3 comes first, and "01-02" is sent as position 0102 with item I1.
                Assert.Contains(control.Commands, x => x.StartsWith("EISSUE 3;2;1;0;1;0102;I1;"));
                Assert.True(control.RoloOn);
                // After the pick, the last command sent switches the light off.
                Assert.True(ServiceHarness.WaitUntil(() => control.Commands.Last() == "OUTPUT 0;4;0;0;1;LIGHT;;;;"), string.Join("|", control.Commands));
            }
        });

        [Fact(Timeout = 60000)]
        public Task NorteTor_CancelPickWhileDoorOpen_ReportsItemCancelledWithoutIssue() => Task.Run(async () =>
        {
            var (control, vending) = await Start("S-NorteTor-Cancel");
            using (control)
            {
                // The door is already open before the pick, so the pick waits on a message instead
                // of issuing.
                control.DoorOpened = true;
                var location = ServiceHarness.Location("01-01");
                vending.Service.PickMany(0, new[] { location }, (int)AdapterType.NorteTor, DeviceType.LocationControlled, vending.Device, true, "Pick");
                Assert.True(vending.WaitFor(EventType.CustomVendingMessage), string.Join(",", vending.Events));

                vending.Service.CancelPickMany((int)AdapterType.NorteTor, 0, vending.Device, new[] { location });

                Assert.True(vending.WaitFor(EventType.OperationCancelled), string.Join(",", vending.Events));
                // Cancelling at this point must not send an issue command.
                Assert.DoesNotContain(control.Commands, x => x.StartsWith("EISSUE"));
            }
        });

        [Fact(Timeout = 60000)]
        public Task NorteTor_OpenDoor_SendsDoorAndReportsItOpened() => Task.Run(async () =>
        {
            var (control, vending) = await Start("S-NorteTor-Door");
            using (control)
            {
                vending.Service.OpenDoor((int)AdapterType.NorteTor, vending.Device);

                Assert.True(vending.WaitFor(EventType.DoorOpened, 20000), string.Join(",", vending.Events));
                Assert.Contains("DOOR 9999;0;0;0;1;smart;;;;", control.Commands);
            }
        });

        [Fact(Timeout = 60000)]
        public Task NorteTor_OpenRolo_ReportsOpenedThenClosed() => Task.Run(async () =>
        {
            var (control, vending) = await Start("S-NorteTor-Rolo");
            using (control)
            {
                vending.Service.OpenRolo((int)AdapterType.NorteTor, vending.Device);

                Assert.True(vending.WaitFor(EventType.RoloOpened, 20000), string.Join(",", vending.Events));
                Assert.Contains("OUTPUT 1;3;8000;0;1;ROLO;;;;", control.Commands);
                Assert.True(vending.WaitFor(EventType.RoloClosed, 20000), string.Join(",", vending.Events));
                Assert.False(control.RoloOn);
            }
        });

        [Fact(Timeout = 60000)]
        public Task NorteTor_LocationLightOn_LightsPositionThenSwitchesItOff() => Task.Run(async () =>
        {
            var (control, vending) = await Start("S-NorteTor-Light");
            using (control)
            {
                vending.Service.LocationLightOn((int)AdapterType.NorteTor, "01-02", "Item I1", vending.Device);

                // "01-02" is lit as position 0102. The light is then switched off on its own,
                // leaving no lit positions.
                Assert.True(ServiceHarness.WaitUntil(() => control.LitPositions.Contains("0102")), string.Join(",", vending.Events));
                Assert.True(ServiceHarness.WaitUntil(() => control.Commands.Contains("FIND 0;0;0;0;1;0102;;;;")), string.Join("|", control.Commands));
                Assert.True(ServiceHarness.WaitUntil(() => control.LitPositions.Count == 0));
                Assert.DoesNotContain(EventType.Failure, vending.Events);
            }
        });

        [Fact(Timeout = 90000)]
        public Task NorteTor_Rescan_SearchesGroupsAndWritesTheLocationsFile() => Task.Run(async () =>
        {
            var (control, vending) = await Start("S-NorteTor-Rescan");
            using (control)
            {
                vending.Service.RescanConfiguration((int)AdapterType.NorteTor, null, vending.Device);

                Assert.True(vending.WaitFor(EventType.RescanConfigurationFinished, 60000), string.Join(",", vending.Events));
                Assert.Contains(control.Commands, x => x.StartsWith("ACDFINDGROUP"));
                // The event's Location holds the path of the written locations file.
                var lines = File.ReadAllLines(vending.Last(EventType.RescanConfigurationFinished).Location);
                // The first line is "1", and the third line is the row for position 0102.
                Assert.Equal("1", lines[0]);
                Assert.Equal("1;1;0102;   12.50;    3.00;2;   40.00;   60.00;1", lines[2]);
            }
        });

        [Fact(Timeout = 60000)]
        public Task NorteTor_Layout_ListsTheShelvesOfTheBox() => Task.Run(async () =>
        {
            var (control, vending) = await Start("S-NorteTor-Layout");
            using (control)
            {
                Assert.Equal(new[] { "01", "02" }, await vending.Service.GetLantarioLayoutAsync((int)AdapterType.NorteTor, vending.Device));
            }
        });

        [Fact(Timeout = 60000)]
        public Task NorteTor_IssueAtUnknownPosition_IsReportedAsDeviceStateFailureWithoutRolo() => Task.Run(async () =>
        {
            var (control, vending) = await Start("S-NorteTor-Unknown");
            using (control)
            {
                // Position 0909 is unknown to the simulator.
                vending.Service.PickMany(0, new[] { ServiceHarness.Location("09-09") }, (int)AdapterType.NorteTor, DeviceType.LocationControlled, vending.Device, true, "Pick");

                Assert.True(vending.WaitFor(EventType.OperationFailedDeviceState, 20000), string.Join(",", vending.Events));
                // The light is still switched off after the failed issue, and the roller is never
                // driven.
                Assert.True(ServiceHarness.WaitUntil(() => !control.LightOn && control.Commands.Any(x => x.Contains("LIGHT"))));
                Assert.DoesNotContain(EventType.PickAccepted, vending.Events);
                Assert.DoesNotContain(control.Commands, x => x.Contains("ROLO"));
            }
        });
    }
}
