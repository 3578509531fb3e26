/*
 * Validates undeleting one storage module together with a storage device, and returns a single
 * validation result.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation {
    public interface IAdministrationStorageModuleUndeleteValidationService {
        EntityValidationResult ValidateBeforeUndelete(StorageDevice storageDevice, StorageModule storageModule);
    }
}
