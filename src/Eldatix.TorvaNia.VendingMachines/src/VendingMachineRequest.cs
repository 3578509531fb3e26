using System;

namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Serializable request for one device operation. The COM helpers treat a ComPortNumber of zero
    /// as no port. GetPickSettings copies only the pick-related subset into PickOperationSettings,
    /// leaving out the connection fields and storage modules.
    /// </summary>
    [Serializable]
    public class VendingMachineRequest
    {
        /// <summary>
        /// Serial port number for serial communication
        /// </summary>
        public short ComPortNumber { get; set; }
        /// <summary>
        /// IP address for network connection
        /// </summary>
        public string IPAddress { get; set; }
        /// <summary>
        /// BoxNumber of lift device. Used when multiple lift devices are connected
        /// </summary>
        public short BoxNumber { get; set; }
        /// <summary>
        /// SerialNumber for closed lift devices
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Operation to be carried out in the device
        /// </summary>
        public OperationType OperationType { get; set; }
        /// <summary>
        /// Type of the device to communicate with
        /// </summary>
        public AdapterType AdapterType { get; set; }
        /// <summary>
        /// Type of the vending machine
        /// </summary>
        public DeviceType DeviceType { get; set; }
        /// <summary>
        /// List of pick locations
        /// </summary>
        public PickItemLocation[] PickLocations { get; set; }
        /// <summary>
        /// List of storage modules belonging to the device
        /// </summary>
        public StorageModuleInfo[] StorageModules { get; set; }
        /// <summary>
        /// User key-value identifiers
        /// </summary>
        public System.Collections.Generic.IReadOnlyCollection<System.Tuple<string, string>> Claims { get; set; }
        /// <summary>
        /// Device information containing additional parameters
        /// </summary>
        public DeviceInfo DeviceInfo { get; set; }
        /// <summary>
        /// ColumnId targeted by the operation
        /// </summary>
        public string ColumnId { get; set; }
        /// <summary>
        /// Contains additional message context in json format, which is used when receiving vending operation event
        /// </summary>
        public object MessageContext { get; set; }
        /// <summary>
        /// Reason for executing vending machine operation
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Reason why vending machine is initialized
        /// </summary>
        public InitializeReason? InitializeReason { get; set; }

        /// <summary>
        /// Factory method to create parameters used by vending machine to exectute operations.
        /// Method allows to create parameters with required and optional parameters.
        /// </summary>
        /// <param name="adapterType">Adapter type for the device</param>
        /// <param name="deviceInfo">Device information with basic information necessary to communicate with device</param>
        /// <param name="operation">Operation that vending machine should perform</param>
        /// <param name="comPort">Serial communication port</param>
        /// <param name="ipAddress">IP address</param>
        /// <param name="boxNumber">Lift device box number</param>
        /// <param name="context">Additional message context that is forwarded to device with event. Must be json serializable.</param>
        /// <param name="reason">Reason for operation</param>
        /// <param name="columnId">Column identifier</param>
        /// <param name="serialNumber">Serial number of the device for closed lift units</param>
        /// <param name="locations">Pick locations for vending device</param>
        /// <param name="storageModules">Storage modules for the vending device</param>
        /// <param name="deviceType">Type of the machine</param>
        /// <returns></returns>
        public static VendingMachineRequest Create(int adapterType, DeviceInfo deviceInfo, OperationType operationType,
            short comPortNumber = 0, string ipAddress = null, short boxNumber = 0, object temporaryData = null, string reason = null, string locationId = null, string serialNumber = null, bool canCancel = true, PickItemLocation[] pickLocations = null, StorageModuleInfo[] storageModules = null, DeviceType deviceType = Eldatix.TorvaNia.VendingMachines.DeviceType.Undefined, InitializeReason? initializeReason = null)
        {
            // The int adapterType is cast without a range check, so an unnamed value such as 99
            // passes through unchanged. Claims is not a parameter and stays null. CanCancel
            // defaults to true both here and on the property. DeviceType defaults to Undefined and
            // InitializeReason to null.
            return new VendingMachineRequest
            {
                AdapterType = (AdapterType) adapterType,
                DeviceInfo = deviceInfo,
                OperationType = operationType,
                ComPortNumber = comPortNumber,
                IPAddress = ipAddress,
                BoxNumber = boxNumber,
                SerialNumber = serialNumber,
                MessageContext = temporaryData,
                ColumnId = locationId,
                PickLocations = pickLocations,
                StorageModules = storageModules,
                Reason = reason,
                DeviceType = deviceType,
                CanCancel = canCancel,
                InitializeReason = initializeReason
            };
        }

        /// <summary>
        /// Indicates if the operation can be canceled/reversed by user action
        /// </summary>
        public bool CanCancel { get; set; } = true;
    }
}
