/*
 * Validates imported or exported cost allocation definitions by adapting them to the base cost
 * allocation definition validation and converting the results back. Entities are cast to the base
 * type, the inherited add, update or delete checks run, and each result dictionary is re-keyed
 * with the original import/export instances. Updates also compare each entity with its stored
 * record, and reject any entity whose level or set external id would change, logging the attempted
 * move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportCostAllocationDefinitionValidationService : CostAllocationDefinitionValidationService,
        IImportExportCostAllocationDefinitionValidationService
    {
        /// <summary>
        /// The repositories and event source are passed unchanged to the base validation service.
        /// </summary>
        public ImportExportCostAllocationDefinitionValidationService(ICostAllocationDefinitionRepository repository,
            ICostAllocationLevelRepository levelRepository, StockEventSource log)
            : base(repository, levelRepository, log)
        {
        }

        /// <summary>
        /// Wraps the single entity in a one-element collection and returns the value of its only
        /// result entry.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(ImportExportCostAllocationDefinition entity)
        {
            return this.OnValidateBeforeAddMany([entity]).Single().Value;
        }

        /// <summary>
        /// Hides the inherited batch method so that callers get results keyed by the import/export
        /// type.
        /// </summary>
        public new IDictionary<ImportExportCostAllocationDefinition, EntityValidationResult> ValidateBeforeAddMany(
            IReadOnlyCollection<ImportExportCostAllocationDefinition> entities)
        {
            return base.ValidateBeforeAddMany(entities.Cast<CostAllocationDefinition>().ToArray())
                .ToDictionary(x => (ImportExportCostAllocationDefinition) x.Key, x => x.Value);
        }

        /// <summary>
        /// Runs the batch update validation for the one entity and returns its only result.
        /// </summary>
        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportCostAllocationDefinition entity)
        {
            return this.ValidateBeforeUpdateMany([entity]).Single().Value;
        }

        public new IDictionary<ImportExportCostAllocationDefinition, EntityValidationResult> ValidateBeforeUpdateMany(
            IReadOnlyCollection<ImportExportCostAllocationDefinition> entities)
        {
            // A null or empty input returns an empty dictionary and skips the repository query.
            if (!(entities?.Any() ?? false))
            {
                return new Dictionary<ImportExportCostAllocationDefinition, EntityValidationResult>();
            }

            // The set removes duplicate ids before they are used in the lookup filter.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            // Loads only the id, level id and set external id of the stored records, keyed by id,
            // so each entity can be compared with its saved placement.
            var existingCache = this.Repository.Get()
                .Filter(
                    ids,
                    x => ids.Contains(x.Id),
                    x => new { x.Id, x.LevelId, SetExternalId = x.Level.Set.ExternalId },
                    x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id);
            return
                base.ValidateBeforeUpdateMany(entities?.Cast<CostAllocationDefinition>().ToArray())
                    .ToDictionary(x => (ImportExportCostAllocationDefinition) x.Key, x => x.Value)
                    .AggregateCritical(x => x.ToDictionary(a => a, entity =>
                    {
                        // If no stored record is found, existing stays null and the comparison
                        // below treats it as a level change unless the entity's LevelId is also
                        // null.
                        existingCache.TryGetValue(entity.Id, out var existing);
                        // The level is checked before the set, so when both differ only the step
                        // message is returned; for example, stored level "A" and incoming "B"
                        // gives the step error.
                        if (existing?.LevelId != entity.LevelId)
                        {
                            StockLog.CannotMoveEntityToEntity(System.Threading.Thread.CurrentPrincipal.GetCustomerId(),
                                nameof(CostAllocationDefinition), nameof(CostAllocationLevel), existing?.LevelId,
                                entity.LevelId);
                            return Critical("MovingCAValueToDifferentStepIsNotAllowed");
                        }
                        
                        // Reached only when the level matches; this compares the stored set
                        // external id with the one on the entity.
                        if (existing?.SetExternalId != entity.SetExternalId)
                        {
                            StockLog.CannotMoveEntityToEntity(System.Threading.Thread.CurrentPrincipal.GetCustomerId(),
                                nameof(CostAllocationDefinition), nameof(CostAllocationSet), existing?.SetExternalId,
                                entity.SetExternalId);
                            return Critical("MovingCAValueToDifferentSetIsNotAllowed");
                        }

                        return Ok();
                    }));
        }

        public IDictionary<ImportExportCostAllocationDefinition, EntityValidationResult> ValidateBeforeDeleteMany(
            IReadOnlyCollection<ImportExportCostAllocationDefinition> entities)
        {
            // Same cast-and-rekey pattern as add, delegating to the inherited delete checks.
            return base.ValidateBeforeDeleteMany(entities.Cast<CostAllocationDefinition>().ToArray()).ToDictionary(
                x => (ImportExportCostAllocationDefinition) x.Key,
                x => x.Value);
        }
    }
}
