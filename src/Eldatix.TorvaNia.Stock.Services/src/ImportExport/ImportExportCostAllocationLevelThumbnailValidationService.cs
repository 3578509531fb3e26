/*
 * Checks import-export cost allocation level thumbnails before add, update or delete by passing
 * them to the inherited batch validation as EntityThumbnail objects and casting each result key
 * back to its own type. The single-entity methods wrap the entity in a one-element array and
 * unwrap the one result, so every path goes through the batch methods.
 */
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Crosscutting;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Services.Validation;
namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
	public class ImportExportCostAllocationLevelThumbnailValidationService : EntityThumbnailValidationService, IImportExportCostAllocationLevelThumbnailValidationService
	{
		public ImportExportCostAllocationLevelThumbnailValidationService(IEntityThumbnailRepository repository, StockEventSource log)
		: base(repository, log)
		{
		}
		public EntityValidationResult ValidateBeforeAdd(ImportExportCostAllocationLevelThumbnail entity)
		{
			// Single throws unless the batch result holds exactly one entry, so a base validation
			// that returned no entry for the entity fails here rather than yielding a null result.
			return ValidateBeforeAddMany(new[] { entity }).Single().Value;
		}
		public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportCostAllocationLevelThumbnail entity)
		{
			return ValidateBeforeUpdateMany(new[] { entity }).Single().Value;
		}
		public IDictionary<ImportExportCostAllocationLevelThumbnail, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportCostAllocationLevelThumbnail> entities)
		{
			// The key cast requires the base result to be keyed by the same thumbnail objects that
			// were passed in; any other EntityThumbnail type as a key would throw
			// InvalidCastException.
			return base.ValidateBeforeAddMany(entities.Cast<EntityThumbnail>().ToArray()).ToDictionary(x => (ImportExportCostAllocationLevelThumbnail)x.Key, x => x.Value);
		}
		public IDictionary<ImportExportCostAllocationLevelThumbnail, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportCostAllocationLevelThumbnail> entities)
		{
			return base.ValidateBeforeUpdateMany(entities.Cast<EntityThumbnail>().ToArray()).ToDictionary(x => (ImportExportCostAllocationLevelThumbnail)x.Key, x => x.Value);
		}
		public IDictionary<ImportExportCostAllocationLevelThumbnail, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportCostAllocationLevelThumbnail> entities)
		{
			return base.ValidateBeforeDeleteMany(entities.Cast<EntityThumbnail>().ToArray()).ToDictionary(x => (ImportExportCostAllocationLevelThumbnail)x.Key, x => x.Value);
		}
	}
}
