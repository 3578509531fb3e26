/*
 * Adapts the storage module service for import and export, translating between a module's
 * StorageDeviceId and the pair of storage device name and device name held by the id store. Add
 * stores each imported module, then, for one manufacturer, links it with its partner module on the
 * same storage device through a fixed table of paired addresses, writing each module's Id and
 * InternalId onto the other.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
  using Administration = Eldatix.TorvaNia.Stock.Administration;

  public sealed class ImportExportStorageModuleService : DataTransferStorageServiceWrapper<StorageModule, Administration.ImportExport.ImportExportStorageModule>,
      IImportExportStorageModuleService
  {
    private readonly IStorageDeviceIdStore _storageDeviceIdStore;
    /// <summary>
    /// Symmetric address pairs: each address maps to its partner and back, so either module of a
    /// pair can find the other.
    /// </summary>
    private Dictionary<string, string> _connectedModules = new Dictionary<string, string>
    {
        { "111", "115" },
        { "115", "111" },
        { "121", "125" },
        { "125", "121" },
        { "131", "135" },
        { "135", "131" }
    };

    public ImportExportStorageModuleService(IStorageModuleService service, IStorageDeviceIdStore storageDeviceIdStore, ObjectCopier objectCopier)
        : base(service, objectCopier)
    {
      _storageDeviceIdStore = storageDeviceIdStore;
    }

    public override void Add(Administration.ImportExport.ImportExportStorageModule instance)
    {
      var module = MapWrappedEntity(instance);

      Service.Add(module);

      // Linking runs after Service.Add, so the new module is already stored when it and its
      // partner are updated.
      UpdateConnectedModules(module);
    }

    private void UpdateConnectedModules(StorageModule module)
    {
      // An imported module names its storage device, which gives it the id only; the manufacturer
      // is then read through the stored modules of that storage device.
      var manufacturer = module.StorageDevice?.Manufacturer ?? Service.Get()
        .Where(x => x.StorageDeviceId == module.StorageDeviceId && x.StorageDevice != null)
        .Select(x => x.StorageDevice.Manufacturer)
        .FirstOrDefault();

      // Modules of any other manufacturer, or with a blank or unpaired address, are stored without
      // linking.
      if(manufacturer != "AutoCribTX750" ||
          string.IsNullOrWhiteSpace(module?.Address) ||
          !_connectedModules.ContainsKey(module.Address))
      {
        return;
      }

      var moduleAddress = _connectedModules[module.Address];
      var connectedModule = Service.Get()
        .Where(x => x.StorageDeviceId == module.StorageDeviceId && x.Address == moduleAddress)
        .FirstOrDefault();

      // If the partner is not stored yet, nothing is linked. For example, importing 111 before 115
      // leaves 111 unlinked until 115 is added; that Add then finds 111 and links both.
      if(connectedModule == null)
      {
        return;
      }

      module.ConnectedModuleId = connectedModule.Id;
      module.ConnectedModuleInternalId = connectedModule.InternalId;
      Service.Update(module, module.Id);

      connectedModule.ConnectedModuleId = module.Id;
      connectedModule.ConnectedModuleInternalId = module.InternalId;
      Service.Update(connectedModule, connectedModule.Id);

    }

    public override Administration.ImportExport.ImportExportStorageModule SetupInstance(IImportedInstance importedInstance)
    {
      var module = Setup((Administration.ImportExport.ImportExportStorageModule)importedInstance.Instance, EntityConfigurationHelper.GetImportedProperties(importedInstance));
      // StorageDeviceId is resolved only when both names are present; otherwise it keeps the value
      // from Setup.
      if (!string.IsNullOrEmpty(module.StorageDeviceName) && !string.IsNullOrEmpty(module.DeviceName))
      {
        module.StorageDeviceId = _storageDeviceIdStore.GetStorageDeviceId(module.StorageDeviceName, module.DeviceName);
      }
      return module;
    }

    protected override Administration.ImportExport.ImportExportStorageModule MapEntity(StorageModule entity)
    {
      var instance = base.MapEntity(entity);
      var names = _storageDeviceIdStore.GetStorageDeviceNames(entity.StorageDeviceId);
      // When the store returns no names for the id, both names are exported as null.
      instance.StorageDeviceName = names?.Item1;
      instance.DeviceName = names?.Item2;
      return instance;
    }

  }
}
