/*
 * Adapts the generic device configuration service to daily-use storage modules, stock locations,
 * item location assignments and code entities. The constructor passes every injected service to
 * the base unchanged, and the overrides then feed the base. Four of them return a daily-use
 * service's view query, called with null, and two convert an incoming view into its daily-use
 * entity. The private "new" properties get the daily-use interfaces back by casting the base's
 * references, so they depend on the constructor having received exactly those implementations.
 */
using System.Linq;

using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// The four type arguments are the entity types the base is closed over, and the two transform
    /// overrides below return two of them.
    /// </summary>
    public class DailyUseDeviceConfigurationService : DeviceConfigurationService<


            DailyUseStorageModule,
            DailyUseStockLocation,
            DailyUseItemLocationAssignment,
            DailyUseCodeEntity>

    {
        public DailyUseDeviceConfigurationService(

            IStorageDeviceService storageDeviceService,
            IDailyUseStorageModuleService storageModuleService,
            IWithdrawService withdrawService,
            IDailyUseStockLocationService stockLocationService,
            IDailyUseItemLocationAssignmentService locationAssignmentService,
            IDailyUseCodeEntityService codeEntityService, IUnitOfWorkConfigurator unitOfWorkConfigurator,
            StockEventSource eventSource
            )
            : base(
            storageDeviceService,
            storageModuleService,
            withdrawService,
            stockLocationService,
            locationAssignmentService,
            codeEntityService,
            unitOfWorkConfigurator,
            eventSource
            )
        {

        }

        // The base holds the services as IEntityService<>; the daily-use views are read through their own interfaces.
        private new IDailyUseStorageModuleService StorageModuleService => (IDailyUseStorageModuleService)base.StorageModuleService;
        private new IDailyUseStockLocationService StockLocationService => (IDailyUseStockLocationService)base.StockLocationService;
        private new IDailyUseItemLocationAssignmentService ItemLocationAssignmentService => (IDailyUseItemLocationAssignmentService)base.ItemLocationAssignmentService;
        private new IDailyUseCodeEntityService CodeEntityService => (IDailyUseCodeEntityService)base.CodeEntityService;

        protected override IQueryable<IItemLocationAssignment> GetItemLocationAssignments()
        {
            return ItemLocationAssignmentService.GetEntitiesIncludedViews(null);
        }

        protected override IQueryable<IStorageModule> GetStorageModules()
        {
            return StorageModuleService.GetEntitiesIncludedViews(null);
        }

        protected override IQueryable<IStockLocation> GetStockLocations()
        {
            return StockLocationService.GetEntitiesIncludedViews(null);
        }

        protected override IQueryable<ICodeEntity> GetCodeEntities()
        {
            return CodeEntityService.GetEntitiesIncludedViews(null);
        }

        protected override DailyUseStockLocation TransformStockLocation(IStockLocation stockLocation)
        {
            // The explicit cast accepts only a StockLocationView or a subtype of it, so any other
            // IStockLocation throws InvalidCastException. A null reference passes the cast and
            // reaches Transform as null.
            return StockLocationService.Transform((StockLocationView)stockLocation);
        }

        protected override DailyUseStorageModule TransformStorageModule(IStorageModule storageModule)
        {
            // The same cast rule applies here: an argument that is not a StorageModuleView throws
            // InvalidCastException before Transform runs.
            return StorageModuleService.Transform((StorageModuleView)storageModule);
        }
    }
}
