/*
 * Generic pre-add validation for daily use operation entities, with an overload that also takes an
 * item action view.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    /// <summary>
    /// The in modifier lets a validator for a base operation type stand in where one for a derived
    /// type is needed.
    /// </summary>
    public interface IDailyUseOperationValidationService<in TDailyUseOperationEntity>
        where TDailyUseOperationEntity : DailyUseOperationEntity
    {
        EntityValidationResult ValidateBeforeAdd(TDailyUseOperationEntity entity);

        EntityValidationResult ValidateBeforeAdd(TDailyUseOperationEntity entity, ItemActionView action);
    }
}
