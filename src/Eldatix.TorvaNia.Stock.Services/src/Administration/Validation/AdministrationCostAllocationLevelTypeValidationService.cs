/*
 * Lets bulk validation of cost allocation level types also accept their import/export form. The
 * public methods cast each import/export entry to the base type, run the inherited validation on
 * that array, and cast every result key back, so callers get results keyed by the type they passed
 * in. The explicit interface methods hand base-type collections to the inherited validation
 * unchanged. No state is kept here beyond what the constructor passes to the base.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationCostAllocationLevelTypeValidationService : CostAllocationLevelTypeValidationService, IManyEntitiesValidationService<CostAllocationLevelType>, IManyEntitiesValidationService<ImportExportCostAllocationLevelType>
    {
        public AdministrationCostAllocationLevelTypeValidationService(ICostAllocationLevelTypeRepository repository, ICostAllocationLevelRepository levelRepository, StockEventSource log)
            : base(repository, levelRepository, log)
        {
        }

        public IDictionary<ImportExportCostAllocationLevelType, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportCostAllocationLevelType> entities)
        {
            // ToArray materialises the lazy Cast so the base receives a fixed IReadOnlyCollection.
            // Casting each key back throws InvalidCastException if the base returns a key that is
            // not an ImportExportCostAllocationLevelType, so this relies on the keys being the
            // entries passed in.
            return base.ValidateBeforeAddMany(entities.Cast<CostAllocationLevelType>().ToArray()).ToDictionary(x => (ImportExportCostAllocationLevelType)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportCostAllocationLevelType, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportCostAllocationLevelType> entities)
        {
            return base.ValidateBeforeDeleteMany(entities.Cast<CostAllocationLevelType>().ToArray()).ToDictionary(x => (ImportExportCostAllocationLevelType)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportCostAllocationLevelType, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportCostAllocationLevelType> entities)
        {
            return base.ValidateBeforeUpdateMany(entities.Cast<CostAllocationLevelType>().ToArray()).ToDictionary(x => (ImportExportCostAllocationLevelType)x.Key, x => x.Value);
        }

        /// <summary>
        /// Explicit, so that calls made through the base-type interface reach the inherited method
        /// directly, while the public overloads above serve the import/export type.
        /// </summary>
        IDictionary<CostAllocationLevelType, EntityValidationResult> IManyEntitiesValidationService<CostAllocationLevelType>.ValidateBeforeAddMany(IReadOnlyCollection<CostAllocationLevelType> entities)
        {
            return base.ValidateBeforeAddMany(entities);
        }

        IDictionary<CostAllocationLevelType, EntityValidationResult> IManyEntitiesValidationService<CostAllocationLevelType>.ValidateBeforeUpdateMany(IReadOnlyCollection<CostAllocationLevelType> entities)
        {
            return base.ValidateBeforeUpdateMany(entities);
        }

        IDictionary<CostAllocationLevelType, EntityValidationResult> IManyEntitiesValidationService<CostAllocationLevelType>.ValidateBeforeDeleteMany(IReadOnlyCollection<CostAllocationLevelType> entities)
        {
            return base.ValidateBeforeDeleteMany(entities);
        }
    }
}
