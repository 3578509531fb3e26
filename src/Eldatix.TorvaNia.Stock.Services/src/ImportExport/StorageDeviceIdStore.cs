/*
 * Snapshots all storage devices at construction into two dictionaries. One is keyed by the storage
 * device name plus its device name and holds the InternalId and string Id. The other maps the
 * string Id back to that name pair. Lookups afterwards never touch the repository. A miss returns
 * null, 0 or a null tuple.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
  public sealed class StorageDeviceIdStore : IStorageDeviceIdStore
  {
    private IDictionary<(string Name, string DeviceName), (int, string)> _idCache;
    private IDictionary<string, (string Name, string DeviceName)> _nameCache;
    private readonly IStorageDeviceRepository _storageDeviceRepository;

    public StorageDeviceIdStore(IStorageDeviceRepository storageDeviceRepository)
    {
      this._storageDeviceRepository = storageDeviceRepository;
      this.Fill();
    }


    private void Fill()
    {
      // Values are ordered (InternalId, Id), the reverse of the stock location store, so Item1 is
      // the int and Item2 the string.
      this._idCache = _storageDeviceRepository.Get().Select(x => new { x.InternalId, x.Id, x.Name, DeviceName = x.Device.Name }).ToDictionary(x => (x.Name, x.DeviceName), x => (x.InternalId, x.Id));
      // ToDictionary throws on a repeated string Id, just as the line above throws on a repeated
      // name pair.
      this._nameCache = _idCache.ToDictionary(x => x.Value.Item2, x => x.Key);
    }

    public string GetStorageDeviceId(string name, string deviceName)
    {
      return this._idCache.ContainsKey((name, deviceName)) ? this._idCache[(name, deviceName)].Item2 : null;
    }

    public int GetStorageDeviceInternalId(string name, string deviceName)
    {
      return this._idCache.ContainsKey((name, deviceName)) ? this._idCache[(name, deviceName)].Item1 : 0;
    }

    public (string name, string deviceName)? GetStorageDeviceNames(string id)
    {
      // A null id is rejected before the lookup, because a null dictionary key throws.
      return id != null && this._nameCache.ContainsKey(id) ? this._nameCache[id] : ((string, string)?) null;
    }
  }
}
