/*
 * Validates cost-allocation-definition thumbnails for import and export by casting them to
 * EntityThumbnail and running the inherited thumbnail validation. The result keys are then cast
 * back to the import/export type. Single-entity checks wrap the entity in a one-element array and
 * take the only result.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportCostAllocationDefinitionThumbnailValidationService : EntityThumbnailValidationService,
        IImportExportCostAllocationDefinitionThumbnailValidationService
    {
        public ImportExportCostAllocationDefinitionThumbnailValidationService(IEntityThumbnailRepository repository, StockEventSource log)
            : base(repository, log)
        {
            
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportCostAllocationDefinitionThumbnail entity)
        {
            // Single throws unless the batch validation returns exactly one result.
            return ValidateBeforeAddMany(new[] { entity }).Single().Value;
        }

        public IDictionary<ImportExportCostAllocationDefinitionThumbnail, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportCostAllocationDefinitionThumbnail> entities)
        {
            // Keys are cast back to the import/export type, so a key of any other type from the
            // base result would throw InvalidCastException.
            return base.ValidateBeforeAddMany(entities.Cast<EntityThumbnail>().ToArray()).ToDictionary(x => (ImportExportCostAllocationDefinitionThumbnail)x.Key, x => x.Value);
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportCostAllocationDefinitionThumbnail entity)
        {
            // The id is not passed on, so the update is checked from the entity alone.
            return ValidateBeforeUpdateMany(new[] { entity }).Single().Value;
        }

        public IDictionary<ImportExportCostAllocationDefinitionThumbnail, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportCostAllocationDefinitionThumbnail> entities)
        {
            return base.ValidateBeforeUpdateMany(entities.Cast<EntityThumbnail>().ToArray()).ToDictionary(x => (ImportExportCostAllocationDefinitionThumbnail)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportCostAllocationDefinitionThumbnail, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportCostAllocationDefinitionThumbnail> entities)
        {
            // Delete validation follows the same cast-and-remap pattern as add and update.
            return base.ValidateBeforeDeleteMany(entities.Cast<EntityThumbnail>().ToArray()).ToDictionary(x => (ImportExportCostAllocationDefinitionThumbnail)x.Key, x => x.Value);
        }
    }
}
