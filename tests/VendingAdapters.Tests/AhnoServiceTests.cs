using System;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using TorvaNia.VendingMachines.Adapters.AhnoSmartLock;
using VendingMachines.Simulators;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// The Ahno smart lock (AhnoSmartLockAdapter) through the vending service, its serial link on one end of a
    /// pseudo-terminal pair and the lock boards (AhnoSmartLockSimulator) on the other.
    /// </summary>
    public class AhnoServiceTests
    {
        /// <summary>
        /// This is the failure message shown when an assertion fails: the service events, the last
        /// failure's context and every frame the board received.
        /// </summary>
        private static string State(ServiceHarness vending, AhnoSmartLockSimulator board) =>
            string.Join(",", vending.Events) + " | " + vending.Last(EventType.Failure)?.EventContext + " | " + string.Join(", ", board.Frames);

        /// <summary>
        /// Every drawer id becomes a controlled module with six locations.
        /// </summary>
        private static Task Initialize(ServiceHarness vending, short comPort, params string[] drawers) =>
            vending.Service.InitializeAsync(vending.Device, comPort, "", "SN1", 1, (int)AdapterType.AhnoSmartLock,
                drawers.Select(x => new StorageModuleInfo { Id = x, IsControlled = true, LocationsCount = 6 }).ToArray(), InitializeReason.Unspecified);

        private static void Pick(ServiceHarness vending, short comPort, string location) =>
            vending.Service.PickMany(comPort, new[] { ServiceHarness.Location(location) }, (int)AdapterType.AhnoSmartLock, DeviceType.LocationControlled, vending.Device, true, "Pick");

        [Fact(Timeout = 30000)]
        public Task AhnoSmartLock_Pick_UnlocksDrawerAndCompartment_ReportsPickedWhenLidIsClosed() => Task.Run(async () =>
        {
            // Each test uses its own port number (71, 72, 73), so parallel tests never share a
            // line.
            using (var line = new PtyPair(71))
            using (var board = new AhnoSmartLockSimulator(line.DevicePath).AddDrawer(2, 1, 2, 3, 4, 5, 6))
            {
                var vending = new ServiceHarness("S-Ahno-Pick", "AhnoSmartLock", comPort: 71);
                await Initialize(vending, 71, "2");

                // "1-2-5" addresses drawer 2, compartment 5, as the board asserts below show.
                Pick(vending, 71, "1-2-5");

                Assert.True(vending.WaitFor(EventType.PickSuccessful), State(vending, board));
                Assert.True(board.IsUnlocked(2, AhnoSmartLockSimulator.DrawerLock));
                Assert.True(board.IsUnlocked(2, 5));
                // While the lid is open the pick is successful but not yet reported as closed.
                Assert.DoesNotContain(EventType.PickedWithCloseDoor, vending.Events);
                // PushBack closes the compartment, and only then is PickedWithCloseDoor raised.
                board.PushBack(2, 5);
                Assert.True(vending.WaitFor(EventType.PickedWithCloseDoor), State(vending, board));
                Assert.Equal("L1-2-5", vending.Last(EventType.PickedWithCloseDoor).LocationId);
                Assert.DoesNotContain(EventType.Failure, vending.Events);
            }
        });

        [Fact(Timeout = 30000)]
        public Task AhnoSmartLock_PickInADrawerWithoutBoard_TriesTheDrawerLockThreeTimes_ReportsThePickFailed() => Task.Run(async () =>
        {
            using (var line = new PtyPair(72))
            using (var board = new AhnoSmartLockSimulator(line.DevicePath).AddDrawer(2, 1, 2))
            {
                var vending = new ServiceHarness("S-Ahno-NoBoard", "AhnoSmartLock", comPort: 72);
                // Drawer 9 is initialized, but no board answers for it.
                await Initialize(vending, 72, "2", "9");

                Pick(vending, 72, "1-9-1");

                Assert.True(vending.WaitFor(EventType.Failure), State(vending, board));
                Assert.Contains("PickMany error in adapter AhnoSmartLock on com port 72", vending.Last(EventType.Failure).EventContext.ToString());
                // BitConverter gives "57-4B-…". With dashes replaced by spaces it matches the
                // format of board.Frames.
                var releaseDrawer = BitConverter.ToString(ProtocolConfig.BuildCommand(ProtocolConfig.Command.ControlSingleLock, 1, 9, 21)).Replace('-', ' ');
                // The drawer lock is tried exactly three times before the pick fails.
                Assert.Equal(3, board.Frames.Count(x => x == releaseDrawer));
                // This prefix is the ControlSingleLock frame for drawer 9, compartment 1. The
                // compartment is never tried once the drawer lock fails.
                Assert.DoesNotContain(board.Frames, x => x.StartsWith("57 4B 4C 59 0A 01 F2 09 01"));
                Assert.DoesNotContain(EventType.PickSuccessful, vending.Events);
            }
        });
    }
}
