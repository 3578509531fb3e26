/*
 * Validates imported per-user cost allocation restrictions before they are added, updated or
 * deleted. Add and update rows, whether single or batched, go through ValidateMany. It marks a row
 * Critical when its user name does not convert to an id, then hands the results to the base
 * hierarchy checks through AggregateCritical. Delete first checks that each row exists in the
 * hierarchy store, then runs the same user and hierarchy checks under the Delete operation.
 * Single-item methods wrap the batch methods and return their one result.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    /// <summary>
    /// Checks that each row's user resolves to an id, then runs the base hierarchy checks.
    /// </summary>
    public class ImportExportCostAllocationUserRestrictionValidationService : ImportExportCostAllocationValidationServiceBase, IImportExportCostAllocationUserRestrictionValidationService
    {
        /// <summary>
        /// Converts the user names carried in import rows to ids. The import service uses the same
        /// conversion.
        /// </summary>
        private readonly IAccessControlUserIdStore _userIdStore;
        /// <summary>
        /// Looks up restriction rows by id, both for delete-by-id and for the existence check.
        /// </summary>
        private readonly ICostAllocationHierarchyStore _allocationHierarchyStore;

        public ImportExportCostAllocationUserRestrictionValidationService(ICostAllocationSetRepository setRepository, ICostAllocationInstanceRepository instanceRepository, IAccessControlUserIdStore userIdStore, ICostAllocationHierarchyStore allocationHierarchyStore, StockEventSource log)
            : base(setRepository, instanceRepository, log)
        {
            _allocationHierarchyStore = allocationHierarchyStore;
            _userIdStore = userIdStore;
            // Fills the user id store before GetUserId is used in ValidateMany.
            _userIdStore.FillIfRequired();
        }

        public EntityValidationResult ValidateBeforeGet(string id)
        {
            // Reads are never blocked.
            return EntityValidationServiceBase.Ok();
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportCostAllocationUserRestriction entity)
        {
            // A one-item batch gives a one-entry dictionary, so Single cannot throw here.
            return ValidateBeforeAddMany(new[] {entity}).Single().Value;
        }

        public IDictionary<ImportExportCostAllocationUserRestriction, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportCostAllocationUserRestriction> entities)
        {
            // Create is passed down both to the user check's log entry and to the base hierarchy
            // validation.
            return this.ValidateMany(entities, Operation.Create);
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportCostAllocationUserRestriction entity)
        {
            return ValidateBeforeUpdateMany(new[] {entity}).Single().Value;
        }

        public IDictionary<ImportExportCostAllocationUserRestriction, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportCostAllocationUserRestriction> entities)
        {
            return this.ValidateMany(entities, Operation.Update);
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            // Resolves the id through the hierarchy store and validates it as a one-item delete
            // batch.
            var entity = (ImportExportCostAllocationUserRestriction)(object)_allocationHierarchyStore.GetById(id);
            // An id the store does not know stops here with NotFound, before any batch checks run.
            if (entity == null)
            {
                return Critical("NotFound");
            }

            return ValidateBeforeDeleteMany(new[] {entity}).Single().Value;
        }

        /// <summary>
        /// Runs the existence check first, then passes ValidateMany under Delete to
        /// AggregateCritical. This way even deleted rows must name a known user.
        /// </summary>
        public IDictionary<ImportExportCostAllocationUserRestriction, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportCostAllocationUserRestriction> entities)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ImportExportCostAllocationUserRestriction, EntityValidationResult>();
            }

            // ToDictionary throws if the same row object appears twice in the batch.
            return entities.ToDictionary(x => x, entity =>
            {
                // A row that is not in the hierarchy store is logged and marked Critical, and
                // cannot be deleted.
                if (_allocationHierarchyStore.GetById(entity.Id) == null)
                {
                    _log.CannotModifyNonExistentEntity(entity, Operation.Delete);
                    return Critical("NotFound");
                }

                return Ok();
            }
            ).AggregateCritical(x => ValidateMany(x, Operation.Delete));
        }

        /// <summary>
        /// This is the shared check behind add, update and delete. The operation value only changes
        /// what gets logged and what the base hierarchy validation receives.
        /// </summary>
        private IDictionary<ImportExportCostAllocationUserRestriction, EntityValidationResult> ValidateMany(IReadOnlyCollection<ImportExportCostAllocationUserRestriction> entities, Operation operation)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ImportExportCostAllocationUserRestriction, EntityValidationResult>();
            }

            // Each row is checked on its own, so one unknown user marks only that row and not the
            // whole batch.
            return entities.ToDictionary(x => x, entity =>
            {
                // Uses the same GetUserId conversion the import applies. A null or blank id means
                // the named user is unknown.
                if (string.IsNullOrWhiteSpace(_userIdStore.GetUserId(entity.UserId)))
                {
                    // The log entry records the operation name, the row's text and the unresolved
                    // user value.
                    _log.CannotCreateRelationFromCaDefinitionToUser(operation.ToString(), entity.ToString(),
                        entity.UserId);
                    // This error key is returned for every row whose user name has no id.
                    return Critical("CAValueNotExistsForStep");
                }

                return Ok();
            }
            ).AggregateCritical(x => ValidateManyHierarchies(x, operation));
        }
    }
}
