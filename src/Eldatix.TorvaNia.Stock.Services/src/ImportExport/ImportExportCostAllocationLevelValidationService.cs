/*
 * Adapts the general cost allocation level validation to the import/export level type. Each batch
 * method casts the incoming collection to the base level type, runs the inherited batch
 * validation, and casts the result keys back to the import/export type. Update validation is
 * overridden so that the order value already stored for a level is what the inherited rules check,
 * while the imported order stays on the entity afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportCostAllocationLevelValidationService
        : CostAllocationLevelValidationService, IManyEntitiesValidationService<ImportExportCostAllocationLevel>
    {
        public ImportExportCostAllocationLevelValidationService(ICostAllocationLevelRepository repository, 
            ICostAllocationLevelTypeRepository costAllocationLevelTypeRepository, 
            ICostAllocationSetRepository costAllocationSetRepository, 
            ICostAllocationDefinitionRepository costAllocationDefinitionRepository, 
            StockEventSource log)
            : base(repository, costAllocationLevelTypeRepository, costAllocationSetRepository, costAllocationDefinitionRepository, log)
        {
        }

        /// <summary>
        /// The result keys must be the same instances that were passed in, because each key is cast
        /// back to ImportExportCostAllocationLevel and a key of another type makes that cast throw.
        /// </summary>
        public IDictionary<ImportExportCostAllocationLevel, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportCostAllocationLevel> entities)
        {
            // ToArray materialises the cast sequence once, so the base validation works on a fixed
            // array rather than a lazy query.
            return base.ValidateBeforeAddMany(entities.Cast<CostAllocationLevel>().ToArray()).ToDictionary(x => (ImportExportCostAllocationLevel)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportCostAllocationLevel, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportCostAllocationLevel> entities)
        {
            return base.ValidateBeforeUpdateMany(entities.Cast<CostAllocationLevel>().ToArray()).ToDictionary(x => (ImportExportCostAllocationLevel)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportCostAllocationLevel, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportCostAllocationLevel> entities)
        {
            return base.ValidateBeforeDeleteMany(entities.Cast<CostAllocationLevel>().ToArray()).ToDictionary(x => (ImportExportCostAllocationLevel)x.Key, x => x.Value);
        }

        /// <summary>
        /// Runs the inherited update checks with the level's stored order in place of the imported
        /// one. If the stored level has Order 3 and the import sets 5, the base sees 3, and
        /// afterwards the entity holds 5 again.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeUpdate(string id, CostAllocationLevel entity)
        {
            var oldLevel = Repository.Get(id);
            var order = entity.Order;
            // The Order value is swapped before the base call and restored after it, so the base
            // check sees the stored position while the caller still gets the new order to save.
            entity.Order = oldLevel.Order;
            var validationResult = base.OnValidateBeforeUpdate(id, entity);
            entity.Order = order;
            return validationResult;
        }
    }
}
