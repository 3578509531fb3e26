/*
 * Extends setting-group validation with update checks for five setting types, each taking an id
 * first. C# picks the overload from the compile-time type of the entity argument, so callers must
 * pass a concretely typed setting object.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    public interface IStockAdministrationSettingGroupValidationService : ISettingGroupValidationService
    {
        EntityValidationResult ValidateBeforeUpdate(string id, ItemSettings entity);
        EntityValidationResult ValidateBeforeUpdate(string id, ItemDefaultValues entity);
        EntityValidationResult ValidateBeforeUpdate(string id, DeviceDefaultValues entity);
        EntityValidationResult ValidateBeforeUpdate(string id, CloudDeviceSettings entity);
        EntityValidationResult ValidateBeforeUpdate(string id, StockSettings entity);
    }
}
