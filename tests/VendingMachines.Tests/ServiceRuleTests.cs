using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Services;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;
using Xunit;

namespace VendingMachines.Tests
{
    /// <summary>
    /// Rules the jobs rest on: one adapter per machine key, and the emulator's event order.
    /// </summary>
    public class ServiceRuleTests
    {
        /// <summary>
        /// Collects event types in arrival order; a concurrent queue because the emulator may
        /// enqueue from another thread while the test reads the count.
        /// </summary>
        private sealed class Recorder : IMachineEventsHandler
        {
            public readonly ConcurrentQueue<EventType> Events = new ConcurrentQueue<EventType>();

            public Task OnEventOccured(VendingMachineEvent e)
            {
                Events.Enqueue(e.EventType);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Equal inputs must give equal keys, and a change in any one of adapter type, customer,
        /// device or storage device must give a different key, or two machines would share one
        /// adapter.
        /// </summary>
        [Fact]
        public void AdapterCacheKey_SeparatesCustomerDeviceAndStorageDevice()
        {
            var key = AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 1, "D1", "S1");
            Assert.Equal(key, AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 1, "D1", "S1"));
            Assert.NotEqual(key, AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 2, "D1", "S1"));
            Assert.NotEqual(key, AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 1, "D2", "S1"));
            Assert.NotEqual(key, AdapterFactory.GetAdapterKey(AdapterType.MphAvc100, 1, "D1", "S2"));
            Assert.NotEqual(key, AdapterFactory.GetAdapterKey(AdapterType.HanelLift, 1, "D1", "S1"));
        }

        private static VendingMachineRequest DrawerPick() => VendingMachineRequest.Create((int)AdapterType.MphAvc100, new DeviceInfo { CustomerId = 1, DeviceId = "D1", StorageDeviceId = "S1" },
            OperationType.PickMany, pickLocations: new[] { new PickItemLocation { LocationId = "L1", Location = "3", ItemId = "I1", Quantity = 1 } });

        /// <summary>
        /// Polls every 20 ms for up to 10 s and returns whether at least count events arrived; the
        /// caller asserts on the result rather than hanging.
        /// </summary>
        private static bool WaitCount(Recorder recorder, int count)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (recorder.Events.Count < count && DateTime.UtcNow < end) Thread.Sleep(20);
            return recorder.Events.Count >= count;
        }

        [Fact]
        public void Emulator_DrawerPick_OpensClosesThenFinishes_AndALockTimesItOut()
        {
            // These settings live on the shared settings instance, so they stay set for later
            // tests in the same process.
            VendingMachinesSettings.Instance.EmulatorWaitLocationUnlockedTimeout = 100;
            VendingMachinesSettings.Instance.EmulatorWaitLocationOpenedTimeout = 100;
            VendingMachinesSettings.Instance.EmulatorWaitLocationClosedTimeout = 1500;

            var done = new Recorder();
            MachineEmulator.RunForOperation(OperationType.PickMany, DrawerPick(), done);
            Assert.True(WaitCount(done, 3));
            Assert.Equal(new[] { EventType.LocationOpened, EventType.LocationClosed, EventType.Finish }, done.Events.Take(3).ToArray());

            // The lock is sent once opened and closed have arrived, so it lands before Finish and
            // the run ends with TimedOut instead.
            var locked = new Recorder();
            MachineEmulator.RunForOperation(OperationType.PickMany, DrawerPick(), locked);
            Assert.True(WaitCount(locked, 2));
            MachineEmulator.RunForOperation(OperationType.LockLocation, DrawerPick(), locked);
            Assert.True(WaitCount(locked, 3));
            Assert.Equal(new[] { EventType.LocationOpened, EventType.LocationClosed, EventType.TimedOut }, locked.Events.ToArray());
        }
    }
}
