/*
 * Validates undeleting one storage device, given a Device alongside it, and returns a single
 * result.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation {
    public interface IAdministrationStorageDeviceUndeleteValidationService {
        EntityValidationResult ValidateBeforeUndelete(Device device, StorageDevice storageDevice);
    }
}
