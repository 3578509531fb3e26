using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines;
using Lista.Lec;
using Lista.LecLibrary;
using Microsoft.Extensions.Configuration;
using TorvaNia.VendingMachines.Adapters.Lista;
using TorvaNia.VendingMachines.Adapters.Lista2023;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// Lista cabinets through the vending service: lec.dll (ListaAdapter) and lec-library_x86.dll
    /// (Lista2023Adapter) answered by their managed stand-ins.
    /// </summary>
    public class ListaServiceTests
    {
        /// <summary>
        /// Creates the Lista settings only when they are absent, so settings already loaded (such
        /// as the ones from the shipped file) are kept. Each call also installs a fresh controller,
        /// so its Calls list holds only this test's traffic.
        /// </summary>
        private static LecController UseLec()
        {
            if (VendingMachinesSettings.Instance.Lista == null)
                VendingMachinesSettings.Instance.Lista = new VendingMachinesSettings.ListaSettings();
            var lec = new LecController();
            LecLibrary.StandIn = lec;
            return lec;
        }

        [Fact(Timeout = 30000)]
        public Task Lista_Pick_UnlocksCompartment_ReportsOpenedThenClosed() => Task.Run(() =>
        {
            var lec = UseLec();
            // Each test uses its own storage device id and COM port, and the assertions below are
            // tied to that port number.
            var vending = new ServiceHarness("S-Lista-Pick", "Lista", comPort: 3);

            vending.Service.PickMany(3, new[] { ServiceHarness.Location("2", "7") }, (int)AdapterType.Lista, DeviceType.LocationControlled, vending.Device, true, "Pick");

            Assert.True(vending.WaitFor(EventType.UnlockedPickingLocation));
            // The call text is port, second location part, then first part: Location("2", "7") on
            // port 3 becomes "Unlock 3/7/2".
            Assert.Contains("Unlock 3/7/2", lec.Calls);
            // OpenUnit succeeds only while the compartment is unlocked (it returns false after a
            // lock). Opening and closing it here is what makes the adapter raise Opened and then
            // Closed.
            Assert.True(lec.OpenUnit(3, 7, 2));
            Assert.True(vending.WaitFor(EventType.OpenedPickingLocation));
            Assert.True(lec.CloseUnit(3, 7, 2));
            Assert.True(vending.WaitFor(EventType.ClosedPickingLocation));
            // The event's location id is the first location part with an "L" prefix, so "2" is
            // reported as "L2".
            Assert.Equal("L2", vending.Last(EventType.ClosedPickingLocation).LocationId);
            Assert.DoesNotContain(EventType.Failure, vending.Events);
        });

        [Fact(Timeout = 30000)]
        public Task Lista_CancelWhileUnlocked_LocksTheCompartment() => Task.Run(() =>
        {
            var lec = UseLec();
            var vending = new ServiceHarness("S-Lista-Cancel", "Lista", comPort: 4);

            vending.Service.PickMany(4, new[] { ServiceHarness.Location("5", "9") }, (int)AdapterType.Lista, DeviceType.LocationControlled, vending.Device, true, "Pick");
            Assert.True(vending.WaitFor(EventType.UnlockedPickingLocation));

            // Cancels with the same location that was picked, while it is still unlocked.
            vending.Service.CancelPickMany((int)AdapterType.Lista, 4, vending.Device, new[] { ServiceHarness.Location("5", "9") });

            Assert.True(vending.WaitFor(EventType.LockedPickingLocation));
            // Only the latest Lock call is checked. It follows the unlock order: port 4, then 9,
            // then 5.
            Assert.Equal("Lock 4/9/5", lec.Calls.Last(x => x.StartsWith("Lock")));
            // The lock is real: the compartment can no longer be opened, so no Closed event can
            // follow.
            Assert.False(lec.OpenUnit(4, 9, 5));
            Assert.DoesNotContain(EventType.ClosedPickingLocation, vending.Events);
        });

        [Fact(Timeout = 30000)]
        public Task Lista_Initialize_WithTheShippedModuleSettings_Succeeds() => Task.Run(async () =>
        {
            // The path is resolved relative to the test output folder, so this test depends on
            // where the output folder sits in the repository.
            var shipped = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "environment", "Modules", "VendingMachines", "PackageRoot", "Config", "Settings.json");
            // Only the Lista section of the singleton is replaced, and it is bound from the file's
            // "VendingMachinesSettings" section.
            VendingMachinesSettings.Instance.Lista = new ConfigurationBuilder().AddJsonFile(System.IO.Path.GetFullPath(shipped)).Build()
                .GetSection("VendingMachinesSettings").Get<VendingMachinesSettings>().Lista;
            LecLibrary.StandIn = new LecController();
            var vending = new ServiceHarness("S-Lista-Shipped", "Lista", comPort: 6);

            await vending.Service.InitializeAsync(vending.Device, 6, "", "SN1", 1, (int)AdapterType.Lista, null, InitializeReason.Unspecified);

            Assert.DoesNotContain(EventType.Failure, vending.Events);
        });

        [Fact(Timeout = 60000)]
        public Task Lista2023_Pick_OpensDrawerThenCompartment_ReportsOpenedAndEmptied() => Task.Run(async () =>
        {
            // Drawer 1 has 4 compartments and drawer 2 has 6, matching the LocationsCount of the
            // modules passed to InitializeAsync. Each Lista2023 test listens on its own port.
            var cabinet = new LecCabinet("127.0.0.1", 11574).AddDrawer(1, 4).AddDrawer(2, 6);
            LECLibraryFacade.StandIn = cabinet;
            ServiceHarness vending = null;
            // Declared before vending is assigned. The lambda captures the variable and is only
            // called after the assignment below.
            string State() => string.Join(",", vending.Events) + "|" + string.Join(",", cabinet.Calls) + "|" + vending.Last(EventType.Failure)?.EventContext;
            vending = new ServiceHarness("S-Lista2023-Pick", "Lista2023", ipAddress: "127.0.0.1:11574");
            var modules = new[]
            {
                new StorageModuleInfo { Id = "1", IsControlled = false, LocationsCount = 4 },
                new StorageModuleInfo { Id = "2", IsControlled = false, LocationsCount = 6 },
            };
            await vending.Service.InitializeAsync(vending.Device, 0, "127.0.0.1:11574", "SN1", 1, (int)AdapterType.Lista2023, modules, InitializeReason.Unspecified);

            // "2-3" addresses drawer 2, compartment 3, which is what the cabinet checks below use.
            vending.Service.PickMany(0, new[] { ServiceHarness.Location("2-3") }, (int)AdapterType.Lista2023, DeviceType.LocationControlled, vending.Device, true, "Pick");

            // The drawer is unlocked and lit before any event is raised. The user must open it
            // before UnlockedEvent comes.
            Assert.True(ServiceHarness.WaitUntil(() => !cabinet.IsDrawerLocked(2)), State());
            Assert.NotEqual(0u, cabinet.DrawerLedColour(2));
            Assert.True(cabinet.OpenDrawer(2), State());
            Assert.True(vending.WaitFor(EventType.UnlockedEvent, 20000), State());
            // The drawer is locked again once it is open, before the compartment is opened.
            Assert.True(cabinet.IsDrawerLocked(2), State());
            Assert.True(cabinet.OpenCompartment(2, 3), State());
            Assert.True(vending.WaitFor(EventType.LocationOpenedEvent), State());
            Assert.True(cabinet.CloseCompartment(2, 3), State());
            Assert.True(vending.WaitFor(EventType.LocationEmptiedEvent), State());
            Assert.True(cabinet.IsCompartmentLocked(2, 3), State());
            // The drawer's light goes out after the emptied event is raised.
            Assert.True(ServiceHarness.WaitUntil(() => cabinet.DrawerLedColour(2) == 0u), State());
            Assert.DoesNotContain(EventType.Failure, vending.Events);
        });

        [Fact(Timeout = 60000)]
        public Task Lista2023_DrawerClosedBeforeTheCompartmentOpened_IsUnlockedAgainAndRelockedOnceOpen() => Task.Run(async () =>
        {
            var cabinet = new LecCabinet("127.0.0.1", 11576).AddDrawer(1, 4).AddDrawer(2, 6);
            LECLibraryFacade.StandIn = cabinet;
            var vending = new ServiceHarness("S-Lista2023-Reopen", "Lista2023", ipAddress: "127.0.0.1:11576");
            var modules = new[] { new StorageModuleInfo { Id = "1", IsControlled = false, LocationsCount = 4 }, new StorageModuleInfo { Id = "2", IsControlled = false, LocationsCount = 6 } };
            await vending.Service.InitializeAsync(vending.Device, 0, "127.0.0.1:11576", "SN1", 1, (int)AdapterType.Lista2023, modules, InitializeReason.Unspecified);
            vending.Service.PickMany(0, new[] { ServiceHarness.Location("2-3") }, (int)AdapterType.Lista2023, DeviceType.LocationControlled, vending.Device, true, "Pick");
            Assert.True(ServiceHarness.WaitUntil(() => !cabinet.IsDrawerLocked(2)));
            Assert.True(cabinet.OpenDrawer(2));
            Assert.True(vending.WaitFor(EventType.UnlockedEvent, 20000));

            // Closed before the compartment was opened, the drawer is unlocked again and locked once open.
            Assert.True(cabinet.CloseDrawer(2));
            Assert.True(ServiceHarness.WaitUntil(() => !cabinet.IsDrawerLocked(2)));
            Assert.True(cabinet.OpenDrawer(2));
            Assert.True(ServiceHarness.WaitUntil(() => cabinet.IsDrawerLocked(2)));
            Assert.True(cabinet.OpenCompartment(2, 3));
            Assert.True(cabinet.CloseCompartment(2, 3));
            Assert.True(vending.WaitFor(EventType.LocationEmptiedEvent));
        });

        [Fact(Timeout = 60000)]
        public Task Lista2023_Rescan_DiscoversDrawersAndReportsTheNewConfiguration() => Task.Run(async () =>
        {
            // Drawer 2 has 0 compartments. The rescan reports it as controlled with 1 compartment
            // and Led1 9 (see the expected "2:True:1:9").
            LECLibraryFacade.StandIn = new LecCabinet("127.0.0.1", 11575).AddDrawer(1, 4, led1: 1, leds: 8).AddDrawer(2, 0, led1: 9, leds: 8);
            var vending = new ServiceHarness("S-Lista2023-Rescan", "Lista2023", ipAddress: "127.0.0.1:11575");
            await vending.Service.InitializeAsync(vending.Device, 0, "127.0.0.1:11575", "SN1", 1, (int)AdapterType.Lista2023, null, InitializeReason.Unspecified);

            // Passes no modules, so the configuration comes only from the scan.
            vending.Service.RescanConfiguration((int)AdapterType.Lista2023, null, vending.Device);

            Assert.True(vending.WaitFor(EventType.PickConfigurationChangedEvent, 20000));
            // The event's Location holds the path of a JSON file listing the drawers, not a
            // location id.
            var drawers = Newtonsoft.Json.Linq.JArray.Parse(System.IO.File.ReadAllText(vending.Last(EventType.PickConfigurationChangedEvent).Location));
            // Each entry is compared as Id:IsControlled:Compartments:Led1.
            Assert.Equal(new[] { "1:False:4:1", "2:True:1:9" }, drawers.Select(x => $"{x["Id"]}:{x["IsControlled"]}:{x["Compartments"]}:{x["Led1"]}").ToArray());
        });
    }
}

namespace VendingAdapters.Tests
{
    using System.Threading.Tasks;
    using Eldatix.TorvaNia.VendingMachines;
    using Xunit;

    public class ListaRuleTests
    {
        [Fact(Timeout = 30000)]
        public Task Lista_UnlockRejectedByController_IsRetriedThenReportedAsOpenDrawerFailed() => Task.Run(() =>
        {
            var lec = new Lista.Lec.LecController();
            // Same setup as UseLec, repeated here for this class.
            if (Eldatix.TorvaNia.Configuration.VendingMachinesSettings.Instance.Lista == null)
                Eldatix.TorvaNia.Configuration.VendingMachinesSettings.Instance.Lista = new Eldatix.TorvaNia.Configuration.VendingMachinesSettings.ListaSettings();
            TorvaNia.VendingMachines.Adapters.Lista.LecLibrary.StandIn = lec;
            var vending = new ServiceHarness("S-Lista-Fail", "Lista", comPort: 5);

            // The controller rejects this address, so the unlock cannot succeed.
            vending.Service.PickMany(5, new[] { ServiceHarness.Location("2", "not-an-address") }, (int)AdapterType.Lista, DeviceType.LocationControlled, vending.Device, true, "Pick");

            Assert.True(vending.WaitFor(EventType.Failure));
            Assert.Contains("OpenDrawerFailed", vending.Last(EventType.Failure).EventContext.ToString());
            // Three Unlock calls in total: the unlock is retried before the failure is reported.
            Assert.Equal(3, lec.Calls.FindAll(x => x.StartsWith("Unlock")).Count);
            Assert.DoesNotContain(EventType.UnlockedPickingLocation, vending.Events);
        });
    }
}
