/*
 * Loads all stock locations once, at construction, and keeps them in two in-memory dictionaries.
 * The first is keyed by the location name plus its storage device, device and storage module
 * names, and holds the string Id and the integer InternalId. The second maps the string Id back to
 * that name tuple. Later lookups do not query the repository, so locations added after
 * construction are not found. A miss returns null, 0 or a null tuple.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
  public sealed class StockLocationIdStore : IStockLocationIdStore
  {

    private readonly IStockLocationRepository _stockLocationRepository;
    private IDictionary<(string Name, string StorageDeviceName, string DeviceName, string StorageModuleName), (string, int)> _idCache;
    private IDictionary<string, (string Name, string StorageDeviceName, string DeviceName, string StorageModuleName)> _nameCache; 

    public StockLocationIdStore(IStockLocationRepository stockLocationRepository)
    {
      this._stockLocationRepository = stockLocationRepository;
      this.Fill();
    }

    private void Fill()
    {
      // ToDictionary throws if two locations share the same four names, which makes the
      // constructor fail.
      this._idCache = _stockLocationRepository.Get().Select(x => new { x.Id, x.InternalId, x.Name, StorageDeviceName = x.StorageDevice.Name, DeviceName = x.StorageDevice.Device.Name, StorageModuleName = x.StorageModule.Name }).ToDictionary(x => (x.Name, x.StorageDeviceName, x.DeviceName, x.StorageModuleName), x => (x.Id, x.InternalId));
      // Item1 of each value is the string Id, so this inverts the first cache; a repeated Id would
      // throw here.
      this._nameCache = _idCache.ToDictionary(x => x.Value.Item1, x => x.Key);
    }

    public string GetStockLocationId(string name, string storageDeviceName, string deviceName, string storageModuleName)
    {
      return _idCache.ContainsKey((name, storageDeviceName, deviceName, storageModuleName)) ? _idCache[(name, storageDeviceName, deviceName, storageModuleName)].Item1 : null;
    }

    public int GetStockLocationInternalId(string name, string storageDeviceName, string deviceName,
      string storageModuleName)
    {
      // 0 stands for no match, since the tuple holds no other sentinel.
      return _idCache.ContainsKey((name, storageDeviceName, deviceName, storageModuleName)) ? _idCache[(name, storageDeviceName, deviceName, storageModuleName)].Item2 : 0;
    }

    public (string name, string storageDeviceName, string deviceName, string storageModuleName)? GetStockLocationNames(string stockLocationId)
    {
      // The null check must come first because a dictionary lookup with a null key throws.
      return stockLocationId != null && _nameCache.ContainsKey(stockLocationId) ? _nameCache[stockLocationId] : ((string, string, string, string)?) null;
    }
  }
}
