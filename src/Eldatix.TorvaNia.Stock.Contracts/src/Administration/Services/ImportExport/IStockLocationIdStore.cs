/*
 * Resolves a stock location id or integer internal id from its name together with storage device,
 * device and storage module names, and maps an id back to those four names as a nullable tuple.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface IStockLocationIdStore
    {
        string GetStockLocationId(string name, string storageDeviceName, string deviceName, string storageModuleName);
        int GetStockLocationInternalId(string name, string storageDeviceName, string deviceName, string storageModuleName);

        (string name, string storageDeviceName, string deviceName, string storageModuleName)? GetStockLocationNames(
            string stockLocationId);
    }
}
