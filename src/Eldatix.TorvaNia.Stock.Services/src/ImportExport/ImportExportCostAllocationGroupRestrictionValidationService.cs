/*
 * Validates cost allocation group restriction rows before they are added, updated or deleted by
 * import. Every path ends in ValidateMany, which marks a row Critical with "NotExistingUserGroup"
 * when its GroupId cannot be resolved to a user group id. Those results are then combined through
 * AggregateCritical with the base class's ValidateManyHierarchies. Before that, deletes also check
 * that each row's id exists in the hierarchy store. The single-item methods wrap their argument
 * into a one-element collection and return its only result.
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
    public class ImportExportCostAllocationGroupRestrictionValidationService : ImportExportCostAllocationValidationServiceBase,
                                                                              IImportExportCostAllocationGroupRestrictionValidationService
    {
        private readonly ICostAllocationHierarchyStore _allocationHierarchyStore;
        private readonly IAccessControlUserGroupIdStore _userGroupIdStore;

        public ImportExportCostAllocationGroupRestrictionValidationService(ICostAllocationSetRepository setRepository,
                                                                           ICostAllocationInstanceRepository instanceRepository,
                                                                           ICostAllocationHierarchyStore allocationHierarchyStore,
                                                                           IAccessControlUserGroupIdStore userGroupIdStore,
                                                                           StockEventSource log)
            : base(setRepository, instanceRepository, log)
        {
            _allocationHierarchyStore = allocationHierarchyStore;
            _userGroupIdStore = userGroupIdStore;
            // Runs before any validation, so the GetUserGroupId checks in ValidateMany always come
            // after it.
            _userGroupIdStore.FillIfRequired();
        }

        public EntityValidationResult ValidateBeforeGet(string id)
        {
            // Reads are never rejected.
            return EntityValidationServiceBase.Ok();
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportCostAllocationGroupRestriction entity)
        {
            // Single throws unless the batch result contains exactly one entry.
            return ValidateBeforeAddMany([entity]).Single().Value;
        }

        public IDictionary<ImportExportCostAllocationGroupRestriction, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportCostAllocationGroupRestriction> entities)
        {
            return ValidateMany(entities, Operation.Add);
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportCostAllocationGroupRestriction entity)
        {
            return ValidateBeforeUpdateMany([entity]).Single().Value;
        }

        public IDictionary<ImportExportCostAllocationGroupRestriction, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportCostAllocationGroupRestriction> entities)
        {
            return ValidateMany(entities, Operation.Update);
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            // The explicit cast throws if the stored object for this id is not a group
            // restriction.
            var instance = (ImportExportCostAllocationGroupRestriction)_allocationHierarchyStore.GetById(id);
            // Comparing as object skips any overloaded == on the restriction type, so this is a
            // plain null reference check.
            if ((object)instance == null)
            {
                // A missing id is reported as Critical here without the log entry that the batch
                // delete path writes.
                return EntityValidationServiceBase.Critical("NotFound");
            }

            return ValidateBeforeDeleteMany([instance]).Single().Value;
        }

        public IDictionary<ImportExportCostAllocationGroupRestriction, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportCostAllocationGroupRestriction> entities)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ImportExportCostAllocationGroupRestriction, EntityValidationResult>();
            }

            return entities.ToDictionary(x => x,
                                         entity =>
                                         {
                                             // The entity is viewed as its hierarchy base type to
                                             // read its Id for the store lookup.
                                             var instance = _allocationHierarchyStore.GetById(((ImportExportCostAllocationHierarchy)entity).Id);
                                             if ((object)instance == null)
                                             {
                                                 // Each missing row is logged and marked Critical
                                                 // before the results reach AggregateCritical.
                                                 _log.CannotModifyNonExistentEntity(entity, Operation.Delete);
                                                 return EntityValidationServiceBase.Critical("NotFound");
                                             }

                                             return EntityValidationServiceBase.Ok();
                                         })
                           .AggregateCritical(x => ValidateMany(x, Operation.Delete));
        }

        private IDictionary<ImportExportCostAllocationGroupRestriction, EntityValidationResult> ValidateMany(IReadOnlyCollection<ImportExportCostAllocationGroupRestriction> entities, Operation operation)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ImportExportCostAllocationGroupRestriction, EntityValidationResult>();
            }

            var dictionary = entities.ToDictionary(x => x,
                                                   entity =>
                                                   {
                                                       // GroupId holds a group name, as produced by export.
                                                       // If the lookup yields null, empty or whitespace,
                                                       // the row is Critical; for example, an unknown name
                                                       // fails here.
                                                       if (string.IsNullOrWhiteSpace(_userGroupIdStore.GetUserGroupId(entity.GroupId)))
                                                       {
                                                           _log.CannotCreateRelationFromCaDefinitionToUserGroup(operation.ToString(), entity.ToString(), entity.GroupId);

                                                           return EntityValidationServiceBase.Critical("NotExistingUserGroup");
                                                       }

                                                       return EntityValidationServiceBase.Ok();
                                                   });

            // The group check results are combined through AggregateCritical with the base class's
            // hierarchy checks for the same operation.
            return dictionary.AggregateCritical(x => ValidateManyHierarchies(x, operation));
        }
    }
}
