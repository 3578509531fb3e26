/*
 * Validates stock locations before undelete, given the storage devices and storage modules
 * alongside them, and returns validation results keyed by location.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation {
    public interface IAdministrationStockLocationUndeleteValidationService {
        IDictionary<StockLocation, EntityValidationResult> ValidateBeforeUndelete(IReadOnlyCollection<StorageDevice> storageDevices, IReadOnlyCollection<StorageModule> storageModules, IReadOnlyCollection<StockLocation> locations);
    }
}
