using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using TorvaNia.VendingMachines.Adapters.Galrito;
using Xunit;

namespace VendingAdapters.Tests
{
    public class GalritoTests
    {
        /// <summary>
        /// Initializes an adapter and records every event it raises.
        /// </summary>
        private static (GalritoCompactAdapter adapter, List<EventType> events) Start()
        {
            var adapter = new GalritoCompactAdapter();
            var events = new List<EventType>();
            // Events can arrive on threads other than the test's, so each access to the list takes
            // the same lock.
            adapter.MachineEventOccured += (s, e) => { lock (events) events.Add(e.EventType); };
            Assert.True(adapter.Initialize(new InitializeSettings
            {
                CustomerId = 1, DeviceId = "D1", StorageDeviceId = "S1", IPAddress = "127.0.0.1:5000", SerialNo = "1",
            }));
            return (adapter, events);
        }

        private static PickOperationSettings Pick() => new PickOperationSettings
        {
            Reason = "Pick", TransactionId = "T1",
            PickLocations = new[] { new PickItemLocation { HardwareAddress = "7", Location = "Box1", LocationId = "L1", ItemId = "I1", Quantity = 2 } },
        };

        private static bool WaitFor(List<EventType> events, EventType type)
        {
            // Polls for up to 10 s, inside the 20 s test timeout.
            var end = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < end)
            {
                lock (events)
                    if (events.Contains(type))
                        return true;
                Thread.Sleep(50);
            }
            return false;
        }

        [Fact(Timeout = 20000)]
        public Task Pick_FetchesTrayAndFinishesOnOperatorConfirm() => Task.Run(() =>
        {
            var (adapter, events) = Start();

            Assert.True(adapter.PickMany(Pick()));
            Assert.True(WaitFor(events, EventType.MODULE_FETCHED));
            Assert.True(adapter.PerformOperation(OperationType.ActionDone, Pick()));
            Assert.True(WaitFor(events, EventType.PickManyFinished));
            // Fetching is the first event of a pick.
            Assert.Equal(EventType.FETCHING, events.First());
        });

        [Fact(Timeout = 20000)]
        public Task Cancel_EndsTheWaitingPickAsCancelled() => Task.Run(() =>
        {
            var (adapter, events) = Start();

            Assert.True(adapter.PickMany(Pick()));
            Assert.True(WaitFor(events, EventType.MODULE_FETCHED));
            // Cancel comes while the fetched tray waits for the operator, so the pick ends as
            // cancelled instead of finished.
            Assert.True(adapter.PerformOperation(OperationType.CancelPickMany, Pick()));
            Assert.True(WaitFor(events, EventType.Cancelled));
            Assert.DoesNotContain(EventType.PickManyFinished, events);
        });
    }
}
