/*
 * Return validation built on the generic checks for returned quantities. A Return can be checked
 * alone, or together with a device id and its serialized item instance views.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IReturnValidationService
		: IEntityValidationService<ReturnedQuantity>
	{
		EntityValidationResult ValidateBeforeAdd(Return entity);

		EntityValidationResult ValidateBeforeAdd(string deviceId, SerializedItemInstanceView[] serializedItemInstances, Return entity);
	}
}
