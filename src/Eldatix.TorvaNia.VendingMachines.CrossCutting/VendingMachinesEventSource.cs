namespace Eldatix.TorvaNia.VendingMachines.CrossCutting
{
    using System;
    using System.Diagnostics.Tracing;
    using Eldatix.TorvaNia.Domain.Services.EventSource;

    /// <summary>
    /// Event source of the vending machines: the core, the service, the controllers and every device adapter log through it.
    /// Method signatures with EventAttribute are also the public events.
    /// </summary>
    public sealed class VendingMachinesEventSource : EventSource, IFailureEventSource
    {
        /// <summary>
        /// Hidding default constructor so outside of this class it cannot be used. Instance is registered to list of listeners.
        /// </summary>
        private VendingMachinesEventSource()
            : base("TorvaNia-VendingMachines")
        {
            global::TorvaNia.Infrastructure.Logging.StorageEventListener.LogListener.RegisterEvents(this);
        }

        /// <summary>
        /// Instance of the EventSource in thread safe lazily instantiated form.
        /// </summary>
        private static readonly Lazy<VendingMachinesEventSource> Instance = new Lazy<VendingMachinesEventSource>(() => new VendingMachinesEventSource(), true);

        /// <summary>
        /// Gets the Instance of the event source.
        /// </summary>
        public static VendingMachinesEventSource Log
        {
            get { return Instance.Value; }
        }

        /// <summary>
        /// A failure was discovered. This should be investigated.
        /// </summary>
        [Event(1, Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message)
        {
            this.WriteEvent(1, message);
        }

        /// <summary>
        /// General information about the communication with a device.
        /// </summary>
        [Event(2, Message = "{0}", Level = EventLevel.Informational)]
        public void Info(string message)
        {
            this.WriteEvent(2, message);
        }

        /// <summary>
        /// Debugging information.
        /// </summary>
        [Event(3, Message = "{0}", Level = EventLevel.Verbose)]
        public void Verbose(string message)
        {
            this.WriteEvent(3, message);
        }

        /// <summary>
        /// Unexpected but handled state.
        /// </summary>
        [Event(4, Message = "{0}", Level = EventLevel.Warning)]
        public void Warning(string message)
        {
            this.WriteEvent(4, message);
        }

        /// <summary>
        /// Concurrency conflict resolved in domain code.
        /// </summary>
        [Event(5, Message = "{0}", Level = EventLevel.Warning)]
        public void ConcurrencyConflict(string message)
        {
            this.WriteEvent(5, message);
        }

        /// <summary>
        /// Version of a vendor control program is not the supported one.
        /// </summary>
        [Event(10, Message = "Device '{0}': version check error for '{1}'. Found version is '{2}' (required is '{3}').", Level = EventLevel.Error)]
        public void VersionCheckError(string deviceId, string path, string version, string expectedVersion)
        {
            this.WriteEvent(10, deviceId, path, version, expectedVersion);
        }

        /// <summary>
        /// Location of a device was locked.
        /// </summary>
        [Event(11, Message = "{0}: location '{1}' ({2}) locked.", Level = EventLevel.Informational)]
        public void LocationLocked(string name, string hardwareAddress, string location)
        {
            this.WriteEvent(11, name, hardwareAddress, location);
        }

        /// <summary>
        /// Another location was opened while one was open.
        /// </summary>
        [Event(12, Message = "{0}: another location opened.", Level = EventLevel.Warning)]
        public void AnotherLocationOpened(string name)
        {
            this.WriteEvent(12, name);
        }

        /// <summary>
        /// Task checking locks of a device starts.
        /// </summary>
        [Event(13, Message = "{0}: starting lock checking task.", Level = EventLevel.Informational)]
        public void StartingLockCheckingTask(string name)
        {
            this.WriteEvent(13, name);
        }

        /// <summary>
        /// Dispensed quantity differs from the requested one.
        /// </summary>
        [Event(14, Message = "Device '{0}': dispensed quantity {1} differs from requested {2}.", Level = EventLevel.Warning)]
        public void DispenseQuantityMismatch(string deviceId, long dispensedQuantity, long requestedQuantity)
        {
            this.WriteEvent(14, deviceId, dispensedQuantity, requestedQuantity);
        }

        /// <summary>
        /// Vending operation was requested.
        /// </summary>
        [Event(15, Message = "Device '{0}': {1} {2} (connection: {3}; picks: {4})", Level = EventLevel.Informational)]
        public void VendingRequested(string deviceId, string machineHeader, string message, string connectionInfo, string pickInfo)
        {
            this.WriteEvent(15, deviceId, machineHeader, message, connectionInfo, pickInfo);
        }

        /// <summary>
        /// Lantario layout was read.
        /// </summary>
        [Event(16, Message = "{0}/{1}: Lantario layout of storage device '{2}' ready: {3}", Level = EventLevel.Informational)]
        public void LantarioLayoutReady(int customerId, string deviceId, string storageDeviceId, string layout)
        {
            this.WriteEvent(16, customerId, deviceId, storageDeviceId, layout);
        }

        /// <summary>
        /// Scanned text data was detected on a device.
        /// </summary>
        [Event(17, Message = "{0}/{1}: scanned text data detected (prefix '{2}', adapter {3}).", Level = EventLevel.Informational)]
        public void DetectedScannedTextData(int customerId, string deviceId, string prefix, string adapterType)
        {
            this.WriteEvent(17, customerId, deviceId, prefix, adapterType);
        }

        /// <summary>
        /// No stock location has the scanned data matrix code.
        /// </summary>
        [Event(18, Message = "{0}/{1}: stock location by data matrix code '{2}' cannot be found.", Level = EventLevel.Warning)]
        public void StockLocationByDataMatrixCodeCannotBeFound(int customerId, string deviceId, string dataMatrixCode)
        {
            this.WriteEvent(18, customerId, deviceId, dataMatrixCode);
        }

        /// <summary>
        /// Stock location was found by the scanned data matrix code.
        /// </summary>
        [Event(19, Message = "{0}/{1}: stock location '{2}' detected by data matrix code '{3}'.", Level = EventLevel.Informational)]
        public void DetectedStockLocationByDataMatrixCode(int customerId, string deviceId, string stockLocationId, string dataMatrixCode)
        {
            this.WriteEvent(19, customerId, deviceId, stockLocationId, dataMatrixCode);
        }

        /// <summary>
        /// No storage module has the scanned data matrix code.
        /// </summary>
        [Event(20, Message = "{0}/{1}: storage module by data matrix code '{2}' cannot be found.", Level = EventLevel.Warning)]
        public void StorageModuleByDataMatrixCodeCannotBeFound(int customerId, string deviceId, string dataMatrixCode)
        {
            this.WriteEvent(20, customerId, deviceId, dataMatrixCode);
        }

        /// <summary>
        /// Storage module was found by the scanned data matrix code.
        /// </summary>
        [Event(21, Message = "{0}/{1}: storage module '{2}' detected by data matrix code '{3}'.", Level = EventLevel.Informational)]
        public void DetectedStorageModuleByDataMatrixCode(int customerId, string deviceId, string storageModuleId, string dataMatrixCode)
        {
            this.WriteEvent(21, customerId, deviceId, storageModuleId, dataMatrixCode);
        }

        /// <summary>
        /// Stock locations of the storage module found by the scanned data matrix code.
        /// </summary>
        [Event(22, Message = "{0}/{1}: stock locations '{2}' detected in storage module '{3}' (data matrix code '{4}').", Level = EventLevel.Informational)]
        public void DetectedStockLocationsInStorageModule(int customerId, string deviceId, string stockLocationIds, string storageModuleId, string dataMatrixCode)
        {
            this.WriteEvent(22, customerId, deviceId, stockLocationIds, storageModuleId, dataMatrixCode);
        }

        /// <summary>
        /// A call to another service failed.
        /// </summary>
        [Event(23, Message = "{0}/{1}: web request to '{2}' failed: {3}", Level = EventLevel.Verbose)]
        public void WebRequestFailure(int customerId, string userName, string address, string message)
        {
            this.WriteEvent(23, customerId, userName, address, message);
        }

        /// <summary>
        /// A call to another service failed.
        /// </summary>
        [NonEvent]
        public void WebRequestFailure(int customerId, string userName, string address, Exception exception)
        {
            this.WebRequestFailure(customerId, userName, address, exception?.Message);
        }

        /// <summary>
        /// A failure was discovered.
        /// </summary>
        [NonEvent]
        public void Failure(Exception exception)
        {
            this.Failure(exception?.ToString());
        }
    }
}
