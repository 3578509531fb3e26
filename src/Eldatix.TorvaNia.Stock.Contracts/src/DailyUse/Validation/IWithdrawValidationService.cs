/*
 * Withdrawal validation on a device. One general overload accepts any daily use operation entity,
 * and two specific overloads pair a pick-for-service or pick-for-transfer entity with an item
 * action view.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IWithdrawValidationService
	{
		EntityValidationResult ValidateBeforeAdd(string deviceId, DailyUseOperationEntity entity);

		EntityValidationResult ValidateBeforeAdd(string deviceId, PickForService entity, ItemActionView action);

		EntityValidationResult ValidateBeforeAdd(string deviceId, PickForTransfer entity, ItemActionView action);
	}
}
