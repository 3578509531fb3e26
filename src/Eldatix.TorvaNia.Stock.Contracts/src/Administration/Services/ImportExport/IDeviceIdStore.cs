/*
 * Looks up device ids by name and names by id, plus an integer internal id by name.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface IDeviceIdStore
    {
        string GetDeviceId(string deviceName);
        string GetDeviceName(string deviceId);

        int GetDeviceInternalIdByName(string name);
    }
}
