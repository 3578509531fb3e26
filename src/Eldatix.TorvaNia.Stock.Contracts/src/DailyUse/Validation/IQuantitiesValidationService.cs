/*
 * Validates an item quantity adjustment on a device before it is applied.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IQuantitiesValidationService
	{
		EntityValidationResult ValidateBeforeAdjust(AdjustItem adjustItem, string deviceId);
	}
}
