using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Contracts;

namespace VendingMachines.Tests
{
    /// <summary>
    /// Initializes an adapter against a simulator on 127.0.0.1 and records the events it raises.
    /// </summary>
    internal sealed class AdapterHarness : IDisposable
    {
        private readonly List<MachineEvent> _events = new List<MachineEvent>();

        public AdapterHarness(IMachineAdapter adapter, int port, string serialNo = null, short boxNumber = 1)
        {
            Adapter = adapter;
            // The handler is attached before Initialize, so events raised during initialization
            // are recorded too.
            Adapter.MachineEventOccured += (sender, e) => { lock (_events) { _events.Add(e); } };
            // A failed initialization shows up as false here and does not throw.
            Initialized = Adapter.Initialize(new InitializeSettings
            {
                CustomerId = 1,
                DeviceId = "D1",
                StorageDeviceId = "S1",
                IPAddress = $"127.0.0.1:{port}",
                SerialNo = serialNo,
                BoxNumber = boxNumber
            });
        }

        public IMachineAdapter Adapter { get; }

        public bool Initialized { get; }

        public EventType[] Events
        {
            get { lock (_events) { return _events.Select(x => x.EventType).ToArray(); } }
        }

        public static PickOperationSettings Pick(string location, string reason = "Pick", string itemId = "I1", string columnId = null)
        {
            return new PickOperationSettings
            {
                Reason = reason,
                ColumnId = columnId,
                TransactionId = "1",
                CanCancel = true,
                PickLocations = location == null ? null : new[]
                {
                    new PickItemLocation { ItemId = itemId, ItemIdentification = "Item " + itemId, HardwareAddress = "H1", Location = location, LocationId = "L1", Quantity = 1, Span = 1 }
                }
            };
        }

        /// <summary>
        /// Waits up to the timeout (ms) for the event; false when it did not come.
        /// </summary>
        public bool WaitFor(EventType eventType, int timeoutMs = 10000)
        {
            return SpinWait.SpinUntil(() => Events.Contains(eventType), timeoutMs);
        }

        public static T Within<T>(Task<T> task, int timeoutMs = 15000)
        {
            // On timeout this throws instead of blocking the test, and the task keeps running.
            // Result rethrows an adapter fault wrapped in AggregateException.
            if (!task.Wait(timeoutMs))
            {
                throw new TimeoutException("The adapter did not finish in time.");
            }
            return task.Result;
        }

        public void Dispose()
        {
            // Only the adapter is disposed here; the simulator belongs to its own using.
            Adapter.Dispose();
        }
    }
}
