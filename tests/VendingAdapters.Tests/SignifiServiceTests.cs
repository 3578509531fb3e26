using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using VendingMachines.Simulators;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// The Signifi toolbox (SignifiToolboxAdapter) through the vending service, its serial link on one end of a
    /// pseudo-terminal pair and the toolbox controller (SignifiToolboxSimulator) on the other.
    /// </summary>
    public class SignifiServiceTests
    {
        /// <summary>
        /// This is the failure text for asserts: the events seen, the last failure's context, and
        /// the commands the simulator received.
        /// </summary>
        private static string State(ServiceHarness vending, SignifiToolboxSimulator toolbox) =>
            string.Join(",", vending.Events) + " | " + vending.Last(EventType.Failure)?.EventContext + " | " + string.Join(" ", toolbox.Commands);

        /// <summary>
        /// Only the listed drawers go in as controlled modules, each with one location. An empty
        /// list leaves discovery to a rescan.
        /// </summary>
        private static Task Initialize(ServiceHarness vending, short comPort, params string[] controlledDrawers) =>
            vending.Service.InitializeAsync(vending.Device, comPort, "", "SN1", 1, (int)AdapterType.SignifiToolbox,
                controlledDrawers.Select(x => new StorageModuleInfo { Id = x, IsControlled = true, LocationsCount = 1 }).ToArray(), InitializeReason.Unspecified);

        private static void Pick(ServiceHarness vending, short comPort, string location) =>
            vending.Service.PickMany(comPort, new[] { ServiceHarness.Location(location) }, (int)AdapterType.SignifiToolbox, DeviceType.LocationControlled, vending.Device, true, "Pick");

        /// <summary>
        /// The blocking waits run inside Task.Run so the test stays async, which xUnit's Timeout
        /// needs in order to apply.
        /// </summary>
        [Fact(Timeout = 40000)]
        public Task SignifiToolbox_Pick_OpensDrawer_ReportsLockedWhenPushedBack() => Task.Run(async () =>
        {
            // The pty number must match the comPort given to the harness and to Initialize. Each
            // test uses its own number and storage device id, so no adapter is shared.
            using (var line = new PtyPair(81))
            using (var toolbox = new SignifiToolboxSimulator(line.DevicePath).AddDrawer(1, 2))
            {
                var vending = new ServiceHarness("S-Signifi-Pick", "SignifiToolbox", comPort: 81);
                await Initialize(vending, 81, "2");

                Pick(vending, 81, "2-1-1");

                Assert.True(vending.WaitFor(EventType.Opened, 15000), State(vending, toolbox));
                Assert.True(toolbox.IsDrawerOpen(1, 2));
                Assert.Contains(EventType.Unlocked, vending.Events);
                // Locked must not come while the drawer is still out, only after PushBack.
                Assert.DoesNotContain(EventType.Locked, vending.Events);
                toolbox.PushBack(1, 2);
                Assert.True(vending.WaitFor(EventType.Locked), State(vending, toolbox));
                Assert.Equal("L2-1-1", vending.Last(EventType.Locked).LocationId);
                Assert.DoesNotContain(EventType.Failure, vending.Events);
            }
        });

        [Fact(Timeout = 40000)]
        public Task SignifiToolbox_RescanThenPick_DiscoversCompartments_OpensDrawerAndCompartment_ReportsLockedWhenTheLidIsShut() => Task.Run(async () =>
        {
            using (var line = new PtyPair(82))
            using (var toolbox = new SignifiToolboxSimulator(line.DevicePath).AddDrawer(1, 3, "A1", "A2", "B3"))
            {
                var vending = new ServiceHarness("S-Signifi-Rescan", "SignifiToolbox", comPort: 82);
                // No drawers are given here, so the drawer and its compartments must come from the
                // rescan.
                await Initialize(vending, 82);

                vending.Service.RescanConfiguration((int)AdapterType.SignifiToolbox, null, vending.Device);

                Assert.True(vending.WaitFor(EventType.DataFieldCreated, 15000), State(vending, toolbox));
                // The DataFieldCreated event's Location is a path to a JSON file holding the
                // discovered drawers.
                var drawer = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(vending.Last(EventType.DataFieldCreated).Location))["_drawers"].Single();
                // A1 and A2 become row A columns 1 and 2, and B3 becomes row B column 3. That is
                // three compartments in drawer 3.
                Assert.Equal("3:3:1,2:3", $"{drawer["Position"]}:{drawer["TotalCompartments"]}:{string.Join(",", drawer["A"])}:{string.Join(",", drawer["B"])}");

                // Drawer 3, second row, column 3: compartment B3.
                Pick(vending, 82, "3-2-3");

                Assert.True(vending.WaitFor(EventType.Opened, 15000), State(vending, toolbox));
                Assert.True(toolbox.IsDrawerOpen(1, 3));
                Assert.True(toolbox.IsCompartmentOpen(1, 3, "B3"));
                toolbox.PushBack(1, 3, "B3");
                Assert.True(vending.WaitFor(EventType.Locked), State(vending, toolbox));
                Assert.Equal("L3-2-3", vending.Last(EventType.Locked).LocationId);
                Assert.DoesNotContain(EventType.Failure, vending.Events);
            }
        });

        [Fact(Timeout = 40000)]
        public Task SignifiToolbox_PickInADrawerTheToolboxLacks_ReportsIncorrectMachineConfiguration() => Task.Run(async () =>
        {
            using (var line = new PtyPair(83))
            using (var toolbox = new SignifiToolboxSimulator(line.DevicePath).AddDrawer(1, 2))
            {
                var vending = new ServiceHarness("S-Signifi-NoDrawer", "SignifiToolbox", comPort: 83);
                // Drawer 9 is configured in the service but not in the toolbox. The open command
                // is still sent, and the toolbox's answer becomes the failure.
                await Initialize(vending, 83, "2", "9");

                Pick(vending, 83, "9-1-1");

                Assert.True(vending.WaitFor(EventType.Failure, 15000), State(vending, toolbox));
                var failure = vending.Last(EventType.Failure).EventContext.ToString();
                Assert.Contains("IncorrectMachineConfiguration", failure);
                Assert.Contains("drawer 9 does not exist in cabinet 1", failure);
                Assert.Contains("DO1,9", toolbox.Commands);
                Assert.DoesNotContain(EventType.Opened, vending.Events);
            }
        });
    }
}
