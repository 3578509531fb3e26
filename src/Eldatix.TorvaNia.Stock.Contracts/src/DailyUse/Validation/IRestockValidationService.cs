/*
 * Restock validation built on the generic operation validator. It adds batch checks of several
 * restocks together with their serialized item instance views, in one overload with an item action
 * and in one without.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    public interface IRestockValidationService : IDailyUseOperationValidationService<Restock>
    {
		EntityValidationResult ValidateBeforeAdd(Restock[] entities, SerializedItemInstanceView[] serializedItemInstances, ItemActionView action);

		/// <summary>
		/// Batch check for restocks without an item action.
		/// </summary>
		EntityValidationResult ValidateBeforeAdd(Restock[] entities, SerializedItemInstanceView[] serializedItemInstances);
    }
}
