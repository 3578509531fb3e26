using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Settings.Contracts
{
    /// <summary>
    /// Validates a setting group before it is added, updated or deleted; the settings services and the stock
    /// contracts derive their group validations from it.
    /// </summary>
    public interface ISettingGroupValidationService
    {
        EntityValidationResult ValidateBeforeAdd(SettingGroup entity);

        EntityValidationResult ValidateBeforeDelete(string id);

        EntityValidationResult ValidateBeforeUpdate(string id, SettingGroup entity);
    }
}
