/*
 * Specializes the generic device configuration base for administration by fixing its module,
 * location, assignment and code entity types, and passes every injected service straight through
 * to the base constructor. Its two overrides turn the interface-typed location and module values
 * the base hands them into the concrete types.
 */
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class AdministrationDeviceConfigurationService : DeviceConfigurationService<StorageModule, StockLocation, ItemLocationAssignment, CodeEntity>
	{
		public AdministrationDeviceConfigurationService(
            IStorageDeviceService storageDeviceService, IStorageModuleService storageModuleService, IStockLocationService stockLocationService,
			IItemLocationAssignmentService locationAssignmentService, IAdministrationCodeEntityService codeEntityService,
			Contracts.DailyUse.Services.IWithdrawService withdrawService, IUnitOfWorkConfigurator unitOfWorkConfigurator,
            StockEventSource eventSource)
			: base(
                  storageDeviceService, storageModuleService, withdrawService, stockLocationService, locationAssignmentService,
				  codeEntityService, unitOfWorkConfigurator, eventSource)
		{

		}

		protected override StockLocation TransformStockLocation(IStockLocation stockLocation)
		{
			// A plain reference cast: the same object comes back unconverted, and an
			// IStockLocation implemented by any other class throws InvalidCastException here.
			return (StockLocation)stockLocation;
		}

		protected override StorageModule TransformStorageModule(IStorageModule storageModule)
		{
			return (StorageModule)storageModule;
		}
	}
}
