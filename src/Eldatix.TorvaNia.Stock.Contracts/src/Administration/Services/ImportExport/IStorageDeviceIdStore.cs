/*
 * Resolves a storage device id or integer internal id from its name and device name, and maps an
 * id back to both names as a nullable tuple.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface IStorageDeviceIdStore
    {
        string GetStorageDeviceId(string name, string deviceName);

        int GetStorageDeviceInternalId(string name, string deviceName);

        (string name, string deviceName)? GetStorageDeviceNames(string id);
    }
}
