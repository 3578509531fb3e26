/*
 * Validation for daily use items. It checks a location assignment, a device assignment and
 * serialized instances together before saving. It also checks a request for return locations by
 * type of return, and a batch of views before restock locations are fetched.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IDailyUseItemValidationService
	{
		EntityValidationResult ValidateAssignmentsBeforeAddOrUpdate(string deviceId, DailyUseItemLocationAssignment itemLocationAssignment, DailyUseItemDeviceAssignment itemDeviceAssignment, IReadOnlyCollection<DailyUseSerializedItemInstance> serializedInstances);

		EntityValidationResult ValidateBeforeGetLocationsForReturn(Views.PickForReturnView entity, string typeOfReturn, string deviceId);

		EntityValidationResult ValidateBeforeGetLocationsForRestock(Eldatix.TorvaNia.Stock.Contracts.Views.ItemRestockWithoutOrderView[] views);
	}
}
