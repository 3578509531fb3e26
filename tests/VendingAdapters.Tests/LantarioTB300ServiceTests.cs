using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines;
using VendingMachines.Simulators;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// The Lantario TB300 dispenser through the vending service: the adapter checks and starts
    /// TB_control.exe (the stand-in beside the tests) and talks to the stand-in control program
    /// on 127.0.0.1, one cabinet (serial number) per test.
    /// </summary>
    [Collection("TB_control")]
    public class LantarioTB300ServiceTests
    {
        /// <summary>
        /// Started once and shared by both classes of the collection; tests reach it on
        /// Control.Port.
        /// </summary>
        internal static readonly TbControlSimulator Control = (TbControlSimulator)new TbControlSimulator(0).Start();
        /// <summary>
        /// A fresh folder per run keeps location files of earlier runs out of the results.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "tb300-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The settings are one instance for the whole process, so each test sets them again before
        /// building its harness.
        /// </summary>
        internal static ServiceHarness Use(string storageDeviceId, long serialNo, string version = "2.5.*")
        {
            LantarioTB300Settings.Instance.IsTest = false;
            LantarioTB300Settings.Instance.TBControlVersion = new[] { version };
            LantarioTB300Settings.Instance.LocationConfigPath = Path.Combine(Directory.CreateDirectory(Folder).FullName, "location.csv");
            return new ServiceHarness(storageDeviceId, "Lantario", ipAddress: $"127.0.0.1:{Control.Port}", serialNumber: serialNo.ToString(), comPort: 0);
        }

        internal static string[] Commands(long serialNo)
        {
            // The simulator adds commands on its own thread, so reads are locked. Each test uses
            // its own serial number, which separates its commands from those of other tests.
            lock (Control.Commands) return Control.Commands.Where(x => x.Contains($" {serialNo}")).ToArray();
        }

        [Fact(Timeout = 60000)]
        public Task Pick_IssuesItem_ReportsCountedQuantity_ThenOpensShutter() => Task.Run(() =>
        {
            // The location "1-2" is sent as position=12, so the cabinet must have position "12"
            // fitted.
            Control.AddCabinet(7301, 0, "12");
            var vending = Use("S-TB300-Pick", 7301);

            vending.Service.PickMany(0, new[] { ServiceHarness.Location("1-2") }, (int)AdapterType.LantarioTB300, DeviceType.LocationControlled, vending.Device, true, "Pick");

            Assert.True(vending.WaitFor(EventType.MassDispenseFinished, 30000), string.Join(",", vending.Events) + "|" + vending.Last(EventType.Failure)?.EventContext);
            // One item was counted out, and that count is reported as the real quantity.
            Assert.Equal(1, vending.Last(EventType.FinishedOpenLocation).RealQuantity);
            Assert.Equal(1, Control[7301].Counter);
            Assert.Contains(Commands(7301), x => x.StartsWith("ISSUE 7301 position=12 requested=1"));
            // After the issue, the shutter output (id 3) is switched on with a timeout of 7.
            Assert.Contains("OUTPUT 7301 id=3 activate=1 timeout=7", Commands(7301));
            Assert.DoesNotContain(EventType.Failure, vending.Events);
        });

        [Fact(Timeout = 60000)]
        public Task CancelWhileShutterIsOpen_IssuesNothing_ReportsCancelled() => Task.Run(() =>
        {
            // With RoloInput, the pick stops at a custom message and waits instead of issuing.
            Control.AddCabinet(7302, TbControlSimulator.RoloInput, "12");
            var vending = Use("S-TB300-Cancel", 7302);

            vending.Service.PickMany(0, new[] { ServiceHarness.Location("1-2") }, (int)AdapterType.LantarioTB300, DeviceType.LocationControlled, vending.Device, true, "Pick");
            Assert.True(vending.WaitFor(EventType.CustomVendingMessage), string.Join(",", vending.Events) + "|" + vending.Last(EventType.Failure)?.EventContext);

            vending.Service.CancelPickMany((int)AdapterType.LantarioTB300, 0, vending.Device, new[] { ServiceHarness.Location("1-2") });

            Assert.True(vending.WaitFor(EventType.OpenLocationCancelled));
            Assert.Equal("L1-2", vending.Last(EventType.OpenLocationCancelled).LocationId);
            // Cancelling at that point issues nothing.
            Assert.DoesNotContain(Commands(7302), x => x.StartsWith("ISSUE"));
        });

        [Fact(Timeout = 60000)]
        public Task OpenDoor_SwitchesDoorOutput_ReportsDoorOpened() => Task.Run(() =>
        {
            Control.AddCabinet(7303, 0);
            var vending = Use("S-TB300-Door", 7303);

            vending.Service.OpenDoor((int)AdapterType.LantarioTB300, vending.Device);

            Assert.True(vending.WaitFor(EventType.DoorOpened, 20000), string.Join(",", vending.Events) + "|" + vending.Last(EventType.Failure)?.EventContext);
            // Opening the door switches output 1 with no timeout.
            Assert.Contains("OUTPUT 7303 id=1 activate=1 timeout=0", Commands(7303));
        });

        [Fact(Timeout = 60000)]
        public Task LocationLightOn_FindsPosition_ThenLightsItAndSwitchesItOff() => Task.Run(() =>
        {
            Control.AddCabinet(7304, 0, "34");
            var vending = Use("S-TB300-Light", 7304);

            vending.Service.LocationLightOn((int)AdapterType.LantarioTB300, "3-4", "Item", vending.Device);

            Assert.True(ServiceHarness.WaitUntil(() => Commands(7304).Contains("OUTPUT 7304 id=2 activate=0 timeout=0"), 20000), string.Join(",", vending.Events) + "|" + string.Join(",", Commands(7304)));
            // The position is found first; the light (output 2) is then switched on and later off
            // again.
            Assert.Equal(new[] { "FIND 7304 position=34 show=1", "OUTPUT 7304 id=2 activate=1 timeout=0", "OUTPUT 7304 id=2 activate=0 timeout=0" }, Commands(7304));
            Assert.DoesNotContain(EventType.Failure, vending.Events);
        });

        [Fact(Timeout = 90000)]
        public Task Rescan_SearchesTheCabinet_WritesTheLocationsFileFromItsLayout() => Task.Run(() =>
        {
            Control.AddCabinet(7307, 0, "0101", "0102");
            // Changes made after the cabinet was added are seen only by searching it: a new
            // position 0201 and an empty shelf 03.
            Control.Change(7307, x => { x.Fitted.Add("0201"); x.Shelves.Add("03"); });
            var vending = Use("S-TB300-Rescan", 7307);

            vending.Service.RescanConfiguration((int)AdapterType.LantarioTB300, null, vending.Device);

            Assert.True(vending.WaitFor(EventType.RescanConfigurationFinished, 60000), string.Join(",", vending.Events) + "|" + string.Join(",", Commands(7307)));
            // With no shelves given, the whole cabinet is searched.
            Assert.Contains("ACDFINDGROUP 7307", Commands(7307));
            // The first line is "1", then one line per position. The empty shelf 03 still gets a
            // line, "0300", with zero sizes and a last field of 0.
            Assert.Equal(new[]
            {
                "1",
                "1;1;0101;    0.00;    0.00;2;  300.00;  300.00;1",
                "1;1;0102;  300.00;    0.00;2;  300.00;  300.00;1",
                "1;1;0201;    0.00;  100.00;2;  600.00;  300.00;1",
                "1;1;0300;    0.00;    0.00;2;    0.00;    0.00;0",
            }, File.ReadAllLines(vending.Last(EventType.RescanConfigurationFinished).Location));
        });

        [Fact(Timeout = 60000)]
        public Task Layout_ListsTheShelvesOfTheCabinet() => Task.Run(async () =>
        {
            Control.AddCabinet(7308, 0, "0105", "0201", "0202");
            var vending = Use("S-TB300-Layout", 7308);

            // Shelves are the distinct first two digits of the positions, taken from a single
            // LAYOUT query.
            Assert.Equal(new[] { "01", "02" }, await vending.Service.GetLantarioLayoutAsync((int)AdapterType.LantarioTB300, vending.Device));
            Assert.Equal(new[] { "LAYOUT 7308 level=0" }, Commands(7308));
        });
    }

    /// <summary>
    /// Shares the TB_control collection, so these tests do not run in parallel with
    /// LantarioTB300ServiceTests and its static simulator and settings.
    /// </summary>
    [Collection("TB_control")]
    public class LantarioTB300ServiceRuleTests
    {
        [Fact(Timeout = 60000)]
        public Task ControlProgramOfAnotherVersion_IsNeitherStartedNorUsed() => Task.Run(async () =>
        {
            LantarioTB300ServiceTests.Control.AddCabinet(7305, 0);
            // A pattern of "3.*" does not match the control program, so it must be neither started
            // nor used.
            var vending = LantarioTB300ServiceTests.Use("S-TB300-Version", 7305, version: "3.*");
            await vending.Service.InitializeAsync(vending.Device, 0, "", "", 1, (int)AdapterType.LantarioTB300, null, InitializeReason.Unspecified);

            vending.Service.OpenDoor((int)AdapterType.LantarioTB300, vending.Device);

            Assert.True(vending.WaitFor(EventType.Failure, 5000));
            Assert.False(vending.WaitFor(EventType.DoorOpened, 1000));
            // No command reaches the control program.
            Assert.Empty(LantarioTB300ServiceTests.Commands(7305));
        });

        [Fact(Timeout = 60000)]
        public Task LightOnUnknownPosition_ReadsTheErrorList_ReportsIncorrectConfiguration() => Task.Run(() =>
        {
            LantarioTB300ServiceTests.Control.AddCabinet(7306, 0, "12");
            var vending = LantarioTB300ServiceTests.Use("S-TB300-NoPosition", 7306);

            vending.Service.LocationLightOn((int)AdapterType.LantarioTB300, "9-9", "Item", vending.Device);

            Assert.True(vending.WaitFor(EventType.Failure, 20000), string.Join(",", vending.Events) + "|" + string.Join(",", LantarioTB300ServiceTests.Commands(7306)));
            Assert.Contains("IncorrectMachineConfiguration", vending.Last(EventType.Failure).EventContext.ToString());
            // The location "9-9" becomes position=99. The find is the only command, and its
            // failure turns into an incorrect-configuration failure.
            Assert.Equal(new[] { "FIND 7306 position=99 show=1" }, LantarioTB300ServiceTests.Commands(7306));
        });

        [Fact(Timeout = 90000)]
        public Task RescanOfShelves_SearchesOnlyTheFittedShelvesAsked_KeepsTheOthers() => Task.Run(() =>
        {
            LantarioTB300ServiceTests.Control.AddCabinet(7309, 0, "0101", "0201");
            // 0102 becomes fitted on shelf 1, which is not searched, and 0201 is replaced by 0202
            // on shelf 2.
            LantarioTB300ServiceTests.Control.Change(7309, x => { x.Fitted.Add("0102"); x.Fitted.Remove("0201"); x.Fitted.Add("0202"); });
            var vending = LantarioTB300ServiceTests.Use("S-TB300-RescanShelves", 7309);

            vending.Service.RescanConfiguration((int)AdapterType.LantarioTB300, new[] { "2", "5" }, vending.Device);

            Assert.True(vending.WaitFor(EventType.RescanConfigurationFinished, 60000), string.Join(",", vending.Events) + "|" + string.Join(",", LantarioTB300ServiceTests.Commands(7309)));
            // Only shelf 2 is searched; "5" leads to no search.
            Assert.Equal(new[] { "ACDFINDPOSITION 7309 shelf=2" }, LantarioTB300ServiceTests.Commands(7309).Where(x => x.StartsWith("ACDFIND")));
            // Shelf 1 keeps its line without 0102, while shelf 2 now lists 0202 instead of 0201.
            Assert.Equal(new[]
            {
                "1",
                "1;1;0101;    0.00;    0.00;2;  600.00;  300.00;1",
                "1;1;0202;    0.00;  100.00;2;  600.00;  300.00;1",
            }, File.ReadAllLines(vending.Last(EventType.RescanConfigurationFinished).Location));
        });
    }
}
