using System.Collections.Generic;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.VendingMachines.Services.Contracts
{
    /// <summary>
    /// Machine operations of the vending machine service, as the controllers call them.
    /// </summary>
    public interface IVendingMachineService
    {
        Task InitializeAsync(DeviceInfo deviceInfo, short comPortNumber, string ipAddress, string serialNumber, short boxNumber, int adapterType, StorageModuleInfo[] storageModules, InitializeReason reason);

        void PickMany(short comPortNumber, IEnumerable<PickItemLocation> pickLocations, int adapterType, DeviceType deviceType, DeviceInfo deviceInfo, bool canCancel, string reason);

        void UnlockCompartment(short comPortNumber, int adapterType, DeviceInfo deviceInfo, PickItemLocation itemLocation, string reason);

        void LockCompartment(short comPortNumber, int adapterType, DeviceInfo deviceInfo, PickItemLocation pickItemLocation);

        void LockMachine(int adapterType, DeviceInfo deviceInfo);

        void CancelPickMany(int adapter, short comPort, DeviceInfo deviceInfo, IEnumerable<PickItemLocation> pickLocations);

        void ActionRequired(int adapterType, string displayMessage, DeviceInfo deviceInfo);

        void ActionDone(int adapterType, DeviceInfo deviceInfo);

        void ShowModule(int adapter, string columnId, DeviceInfo deviceInfo);

        void Finish(int adapterType, DeviceInfo deviceInfo, string serialNo, bool dispose);

        void RetrieveDoorStatus(int adapter, DeviceInfo deviceInfo);

        void TrackDoorStatus(int adapterType, DeviceInfo deviceInfo);

        void CancelTrackDoorStatus(int adapterType, DeviceInfo deviceInfo);

        void OpenDoor(int adapterType, DeviceInfo deviceInfo);

        void CancelOpenDoor(int adapterType, DeviceInfo deviceInfo);

        void OpenRolo(int adapterType, DeviceInfo deviceInfo);

        void CancelOpenRolo(int adapterType, DeviceInfo deviceInfo);

        void LocationLightOn(int adapterType, string location, string itemIdentification, DeviceInfo deviceInfo);

        void PositionLightOn(int adapterType, ICollection<int> positions, DeviceInfo deviceInfo);

        Task<string[]> GetLantarioLayoutAsync(int adapterType, DeviceInfo deviceInfo);

        void RescanConfiguration(int adapterType, IEnumerable<string> modules, DeviceInfo deviceInfo);

        Task UpdateConfigurationAsync(DeviceInfo deviceInfo, int adapterType, string serialNumber, StorageModuleInfo[] storageModules);
    }
}
