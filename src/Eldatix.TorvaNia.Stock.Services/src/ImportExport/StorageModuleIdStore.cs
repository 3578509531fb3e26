/*
 * Caches all storage modules when constructed. One dictionary is keyed by the module name, its
 * storage device name and that device's device name, and yields the InternalId and string Id. A
 * second maps the string Id back to the three names. Both are built once in Fill and never
 * refreshed. A miss returns null, 0 or a null tuple.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
  public sealed class StorageModuleIdStore : IStorageModuleIdStore
  {
    private IDictionary<(string Name, string StorageDeviceName, string DeviceName), (int, string)> _idCache;
    private IDictionary<string, (string Name, string StorageDeviceName, string DeviceName)> _nameCache;

    private readonly IStorageModuleRepository _storageModuleRepository;

    public StorageModuleIdStore(IStorageModuleRepository storageModuleRepository)
    {
      this._storageModuleRepository = storageModuleRepository;
      this.Fill();
    }
    

    private void Fill()
    {
      // Values are (InternalId, Id), so Item1 is the int. A duplicate name triple makes
      // ToDictionary throw and the constructor fail.
      this._idCache = _storageModuleRepository.Get().Select(x => new { x.InternalId, x.Id, x.Name, StorageDeviceName = x.StorageDevice.Name, DeviceName = x.StorageDevice.Device.Name }).ToDictionary(x => (x.Name, x.StorageDeviceName, x.DeviceName), x => (x.InternalId, x.Id));
      // Keyed on Item2, the string Id, so Id lookups avoid scanning the first cache.
      this._nameCache = _idCache.ToDictionary(x => x.Value.Item2, x => x.Key);
    }

    public string GetStorageModuleId(string name, string storageDeviceName, string deviceName)
    {
      return this._idCache.ContainsKey((name, storageDeviceName, deviceName)) ? this._idCache[(name, storageDeviceName, deviceName)].Item2 : null;
    }

    public int GetStorageModuleInternalId(string name, string storageDeviceName, string deviceName)
    {
      // 0 is returned for an unknown name triple.
      return this._idCache.ContainsKey((name, storageDeviceName, deviceName)) ? this._idCache[(name, storageDeviceName, deviceName)].Item1 : 0;
    }

    public (string name, string storageDeviceName, string deviceName)? GetStorageModuleNames(string id)
    {
      // The null guard avoids the exception a null dictionary key would raise.
      return id != null && this._nameCache.ContainsKey(id) ? this._nameCache[id] : ((string, string, string)?)null;
    }
  }
}
