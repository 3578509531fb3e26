/*
 * Validation for daily use stock locations. It adds to the generic entity checks a device-level
 * check made before recycle locations are fetched.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IDailyUseStockLocationValidationService
		: IEntityValidationService<DailyUseStockLocation>
	{
		EntityValidationResult ValidateBeforeGetLocationsForRecycle(string deviceId);
	}
}
