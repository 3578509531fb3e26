/*
 * Validates tray stock location views. A whole array is checked before an update, or a single view
 * is checked before an add or update according to the operation kind.
 */
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface ITrayStockLocationValidationService
	{
		EntityValidationResult OnValidateTrayLocationsBeforeUpdate(TrayStockLocationView[] views);

		EntityValidationResult OnValidateBeforeAddOrUpdate(TrayStockLocationView entity, Operation operation);
	}
}
