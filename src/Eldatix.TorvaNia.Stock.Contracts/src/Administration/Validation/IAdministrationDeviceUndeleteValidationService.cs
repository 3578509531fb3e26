using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    /// <summary>
    /// Kept separate from the main device validation contract and used before a deleted device is
    /// restored.
    /// </summary>
    public interface IAdministrationDeviceUndeleteValidationService
    {
        /// <summary>
        /// Validate that deleted device can be undeleted (that is e.g. no device with same external ID exists).
        /// </summary>
        EntityValidationResult ValidateBeforeUndelete(Device device, string id);
    }
}
