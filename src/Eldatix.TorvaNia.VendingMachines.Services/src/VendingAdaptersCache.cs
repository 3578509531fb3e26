/*
 * Keeps one machine adapter per key made from adapter type, customer, device and storage device,
 * and wires each new adapter's events into an events handler. The single shared instance is
 * created lazily on first access. GetOrCreateAdapter builds and subscribes an adapter only when
 * its key is not yet cached. Dispose releases every cached adapter.
 */
using Eldatix.TorvaNia.VendingMachines.Contracts;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.VendingMachines.Services
{
    internal class VendingAdaptersCache : IDisposable
    {
        /// <summary>
        /// The factory may return null, and that null is cached too, so later lookups for the same
        /// key return null.
        /// </summary>
        private ConcurrentDictionary<string, IMachineAdapter> _adapters { get; }

        /// <summary>
        /// Gets singleton instanse of VendingAdaptersCache.
        /// </summary>
        public static VendingAdaptersCache Instance => _adaptersContainer.Value;

        #region Private

        private static Lazy<VendingAdaptersCache> _adaptersContainer =
            new Lazy<VendingAdaptersCache>(() => new VendingAdaptersCache());

        private VendingAdaptersCache()
        {
            _adapters = new ConcurrentDictionary<string, IMachineAdapter>();
        }

        #endregion


        /// <summary>
        /// The events handler is used only when the adapter is created. A later call with the same
        /// key but a different handler returns the existing adapter, which is still wired to the
        /// first handler.
        /// </summary>
        public IMachineAdapter GetOrCreateAdapter(AdapterType adapterType, DeviceInfo deviceInfo, IMachineEventsHandler eventsHandler)
        {
            string key = AdapterFactory.GetAdapterKey(adapterType, deviceInfo.CustomerId, deviceInfo.DeviceId, deviceInfo.StorageDeviceId);
            return _adapters.GetOrAdd(key, (existingKey) =>
            {
                return CreateAdapter(adapterType, eventsHandler);
            });
        }

        private static IMachineAdapter CreateAdapter(AdapterType type, IMachineEventsHandler eventsHandler)
        {
            IMachineAdapter adapter = AdapterFactory.CreateAdapter(type);
            if (adapter != null)
            {
                // Copies the adapter's event arguments into a VendingMachineEvent, tags it with
                // the adapter type given at creation, and blocks until OnEventOccured has
                // finished. The thread that raised the event therefore waits for all notifications
                // and stock calls.
                adapter.MachineEventOccured += (s, e) =>
                {
                    eventsHandler.OnEventOccured(new VendingMachineEvent
                    {
                        CustomerId = e.CustomerId,
                        DeviceId = e.DeviceId,
                        StorageDeviceId = e.StorageDeviceId,
                        AdapterType = type,
                        EventType = e.EventType,
                        ComPortNumber = e.ComPortNumber,
                        HardwareAddress = e.HardwareAddress,
                        Location = e.Location,
                        LocationId = e.LocationId,
                        LocationCode = e.LocationCode,
                        PickedItemId = e.ItemId,
                        PickedQuantity = e.Quantity,
                        RealQuantity = e.RealQuantity,
                        LocationRule = e.LocationRule,
                        TransactionId = e.TransactionId,
                        EventContext = e.EventContext
                    }).Wait();
                };
            }
            return adapter;
        }

        public void Dispose()
        {   
            foreach (KeyValuePair<string, IMachineAdapter> item in _adapters)
            {
                if (item.Value != null)
                {
                    item.Value.Dispose();
                }
            }
        }
    }
}
