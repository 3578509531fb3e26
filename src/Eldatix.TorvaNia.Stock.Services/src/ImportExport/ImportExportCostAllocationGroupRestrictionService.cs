/*
 * Reads and writes cost allocation group restrictions for import and export. Reading walks every
 * cost allocation set, asks the instance service for that set's hierarchy, converts it into
 * restriction rows and replaces each row's group id with the user group name. Writing goes the
 * other way: rows are grouped by set external id, names are turned back into ids, and each group
 * is sent to UpdateRestrictions in Update or Delete mode. Add, Update and Delete all end in the
 * private UpdateMany, so adding is handled exactly like updating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportCostAllocationGroupRestrictionService : ImportExportCostAllocationServiceBase,
                                                                     IImportExportCostAllocationGroupRestrictionService
    {
        private readonly IAccessControlUserGroupIdStore _userGroupIdStore;
        private readonly IMaterializeCostAllocationsHandler _materializeCostAllocationsHandler;

        public ImportExportCostAllocationGroupRestrictionService(IAdministrationCostAllocationInstanceService service,
                                                                 ICostAllocationSetRepository costAllocationSetRepository,
                                                                 ICostAllocationDefinitionRepository definitionRepository,
                                                                 ICostAllocationHierarchyStore allocationHierarchyStore,
                                                                 IAccessControlUserGroupIdStore userGroupIdStore,
                                                                 IMaterializeCostAllocationsHandler materializeCostAllocationsHandler)
            : base(service, costAllocationSetRepository, definitionRepository, allocationHierarchyStore)
        {
            _userGroupIdStore = userGroupIdStore;
            _materializeCostAllocationsHandler = materializeCostAllocationsHandler;
            // Called once at construction, so it always runs before the name and id lookups that
            // GetMany and UpdateMany make on this store.
            _userGroupIdStore.FillIfRequired();
        }

        public int Count()
        {
            // There is no separate count query: counting builds every row of every set through
            // GetMany and then counts them in memory.
            return Get().Count();
        }

        public IQueryable<ImportExportCostAllocationGroupRestriction> Get()
        {
            return GetMany().AsQueryable();
        }

        public IReadOnlyCollection<ImportExportCostAllocationGroupRestriction> GetMany()
        {
            // Id and ExternalId are both projected, but only ExternalId is used below, both to
            // load the hierarchy and to label the converted rows.
            var setInfos = _caSetRepository.Get().Select(x => new { x.Id, x.ExternalId }).ToArray();
            var hierarchies = new List<ImportExportCostAllocationGroupRestriction>();
            foreach (var info in setInfos)
            {
                var nodes = _caInstanceService.GetHierarchy(info.ExternalId);
                var export = CAHierarchyConverter.ClienInstancesToGroupRestrictionExport(nodes, info.ExternalId);
                hierarchies.AddRange(export);
            }

            foreach (var allocationGroupRestriction in hierarchies)
            {
                // GroupId is overwritten in place with the group's name, so exported rows carry
                // names rather than ids; UpdateMany reverses this through GetUserGroupId.
                allocationGroupRestriction.GroupId = _userGroupIdStore.GetUserGroupName(allocationGroupRestriction.GroupId);
            }

            return hierarchies;
        }

        public ImportExportCostAllocationGroupRestriction SetupInstance(IImportedInstance importedInstance)
        {
            // The instance is wrapped in a one-element collection, and Single throws unless
            // exactly one entry comes back.
            return SetupManyInstances([importedInstance]).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportCostAllocationGroupRestriction> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            if (instances == null || !instances.Any())
            {
                // A null or empty input gives an empty dictionary and registers nothing in the
                // hierarchy store.
                return new Dictionary<IImportedInstance, ImportExportCostAllocationGroupRestriction>();
            }

            EntityConfigurationHelper.GetImportedProperties(instances.First());

            return instances.ToDictionary(x => x,
                                          importedInstance =>
                                          {
                                              // The explicit cast throws InvalidCastException if
                                              // the imported object is of another type.
                                              var source = (ImportExportCostAllocationGroupRestriction)importedInstance.Instance;
                                              var restriction = new ImportExportCostAllocationGroupRestriction();

                                              var objectCopier = new ObjectCopier(true);
                                              // Only the properties reported as imported for this
                                              // instance are copied; all other properties keep the
                                              // defaults of the new object.
                                              objectCopier.CopyProperties(source,
                                                                          restriction,
                                                                          EntityConfigurationHelper.GetImportedProperties(importedInstance));

                                              // IsDeleted is copied even when it is not among the
                                              // imported properties, so a delete marker on the
                                              // source is never lost.
                                              restriction.IsDeleted = source.IsDeleted;

                                              // Each new restriction is registered in the shared
                                              // hierarchy store, which is the same store
                                              // UpdateMany later passes to
                                              // ExportToClientInstances.
                                              _caHierarchyStore.Add(restriction);

                                              return restriction;
                                          });
        }

        public void Add(ImportExportCostAllocationGroupRestriction item)
        {
            AddMany([item]);
        }

        public void AddMany(IReadOnlyCollection<ImportExportCostAllocationGroupRestriction> entities)
        {
            // There is no separate insert path: new rows go through the Update mode of UpdateMany.
            UpdateMany(entities);
        }

        public bool Update(ImportExportCostAllocationGroupRestriction item, string id)
        {
            UpdateMany([item]);
            // The id argument is ignored, and the method always returns true.
            return true;
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationGroupRestriction> entities)
        {
            UpdateMany(entities, Domain.Model.Lookups.RestrictionUpdateMode.Update);
        }

        private void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationGroupRestriction> entities, Domain.Model.Lookups.RestrictionUpdateMode mode)
        {
            // A null or empty input is a no-op, so no disabler scope is opened and no service call
            // is made.
            if (entities == null || !entities.Any())
            {
                return;
            }

            // UpdateRestrictions works per set. For example, three rows whose SetExternalId values
            // are A, A and B produce two calls: one with the rows for A and one with the row for
            // B.
            var restrictionsPerSetId = entities.GroupBy(x => x.SetExternalId).ToArray();

            // All sets are updated inside a single scope from GetDisabler, and that scope is
            // disposed only after the last set is done.
            using (_materializeCostAllocationsHandler.GetDisabler(false))
            {
                foreach (var groupRestrictions in restrictionsPerSetId)
                {
                    // One row can expand into several client instances, hence SelectMany. The
                    // row's GroupId, which holds a group name after export, is converted back to
                    // an id here.
                    var groupRestrictionsForSet = groupRestrictions.SelectMany(x => CAHierarchyConverter.ExportToClientInstances(x, _caHierarchyStore, null, null, _userGroupIdStore.GetUserGroupId(x.GroupId))).ToArray();
                    _caInstanceService.UpdateRestrictions(groupRestrictionsForSet, groupRestrictions.Key, mode);
                }
            }
        }

        public bool Delete(string id)
        {
            // Deleting by id alone always throws; callers must pass the full instance so its set
            // and group are known.
            throw new NotSupportedException("Delete for ImportExportCostAllocationGroupRestriction by ID is not supported.");
        }

        public bool Delete(ImportExportCostAllocationGroupRestriction instance)
        {
            DeleteMany([instance]);
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationGroupRestriction> entities)
        {
            // Deletion uses the same grouping and conversion path as updates; only the mode
            // differs.
            UpdateMany(entities, Domain.Model.Lookups.RestrictionUpdateMode.Delete);
        }
    }
}
