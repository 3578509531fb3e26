/*
 * Resolves a storage module id or integer internal id from its name, storage device name and
 * device name, and maps an id back to these three names as a nullable tuple.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface IStorageModuleIdStore
    {
        string GetStorageModuleId(string name, string storageDeviceName, string deviceName);

        int GetStorageModuleInternalId(string name, string storageDeviceName, string deviceName);

        (string name, string storageDeviceName, string deviceName)? GetStorageModuleNames(string id);
    }
}
