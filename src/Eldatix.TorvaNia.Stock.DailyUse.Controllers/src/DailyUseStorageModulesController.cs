/*
 * Exposes daily-use storage modules through the shared DailyUseEntityController base. The base
 * receives the module service, its validation service and the general storage module service, and
 * this class adds no behaviour of its own.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    using Eldatix.TorvaNia.Stock.Contracts.Services;

    public class DailyUseStorageModulesController : DailyUseEntityController<DailyUseStorageModule, Eldatix.TorvaNia.Stock.StorageModule, StorageModuleView>
    {
        public DailyUseStorageModulesController(IDailyUseStorageModuleService service, IDailyUseStorageModuleValidationService validationService, IStorageModuleService storageModuleService)
            : base(service, validationService, storageModuleService)
        {            
        }
    }
}
