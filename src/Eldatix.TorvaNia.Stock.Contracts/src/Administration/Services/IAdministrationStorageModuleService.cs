/*
 * Extends the storage module contract with daily-use and undelete support, a queryable list view,
 * two configuration parsers yielding StorageModule sequences, and a method attaching modules to a
 * storage device.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationStorageModuleService : IStorageModuleService,
        IDailyUseEntityHandlingService<DailyUseStorageModule>,
        IUndeleteEntitySupportService<StorageModule>
    {
        IQueryable<StorageModuleView> GetListView();

        /// <summary>
        /// This parser reads configuration as text lines, whereas the AutoCrib parser below reads a
        /// Stream and also takes a manufacturer name.
        /// </summary>
        IEnumerable<StorageModule> ParseListaConfigurationFileContent(IEnumerable<string> configurationLines);

        IEnumerable<StorageModule> ParseAutoCribConfigurationFileContent(Stream configuration, string autocribManufaturer);

        /// <summary>
        /// Modules, such as parsed ones, are attached here under the given storage device id.
        /// </summary>
        void AddModules(string storageDeviceId, IEnumerable<StorageModule> modules);
    }
}
