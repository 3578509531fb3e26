/*
 * Extends setting-group validation with one update check for picking settings, given an id.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    public interface IStockDailyUseSettingGroupValidationService : ISettingGroupValidationService
    {
        EntityValidationResult ValidateBeforeUpdate(string id, PickingSettings entity);
    }
}
