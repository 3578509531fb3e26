/*
 * Exports and imports per-user restrictions on cost allocation instances. Export reads each cost
 * allocation set's hierarchy, flattens it into restriction rows, then replaces each row's user id
 * with a readable user name. Import first copies the imported properties into new rows and
 * registers each row in the shared hierarchy store, which the update step later reads when turning
 * rows back into client instances. Add, Update and the instance-based Delete all go through one
 * private method that groups rows by set and sends them in update or delete mode while
 * materialization is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportCostAllocationUserRestrictionService : ImportExportCostAllocationServiceBase, IImportExportCostAllocationUserRestrictionService
    {
        private readonly IAccessControlUserIdStore _userIdStore;
        private readonly IMaterializeCostAllocationsHandler _materializeCostAllocationsHandler;

        public ImportExportCostAllocationUserRestrictionService(IAdministrationCostAllocationInstanceService service, ICostAllocationSetRepository costAllocationSetRepository, ICostAllocationDefinitionRepository definitionRepository, ICostAllocationHierarchyStore allocationHierarchyStore, IAccessControlUserIdStore userIdStore, IMaterializeCostAllocationsHandler materializeCostAllocationsHandler)
            : base(service, costAllocationSetRepository, definitionRepository, allocationHierarchyStore)
        {
            _userIdStore = userIdStore;
            _materializeCostAllocationsHandler = materializeCostAllocationsHandler;
            // The user id store is filled here, before any export or import lookup needs it.
            _userIdStore.FillIfRequired();
        }

        public int Count()
        {
            // Builds the whole export list, walking every set's hierarchy, only to count it.
            return this.Get().Count();
        }

        public IQueryable<ImportExportCostAllocationUserRestriction> Get()
        {
            return this.GetMany().AsQueryable();
        }

        public IReadOnlyCollection<ImportExportCostAllocationUserRestriction> GetMany()
        {
            // Only Id and ExternalId are taken, and the sets are read into an array before the
            // loop; each hierarchy is then fetched by ExternalId.
            var caSets = _caSetRepository.Get().Select(x => new {Id = x.Id, ExternalId = x.ExternalId}).ToArray();

            var entities = new List<ImportExportCostAllocationUserRestriction>();
            foreach (var caSet in caSets)
            {
                IEnumerable<ClientCostAllocationInstance> hierarchy = _caInstanceService.GetHierarchy(caSet.ExternalId);
                entities.AddRange(CAHierarchyConverter.ClienInstancesToUserRestrictionExport(hierarchy, caSet.ExternalId));
            }

            foreach (var entity in entities)
            {
                // Overwrites UserId in place with the parsed user name; on import the update step
                // maps the name back through GetUserId.
                entity.UserId = _userIdStore.GetUserNameParsed(entity.UserId);
            }

            return entities;
        }

        public ImportExportCostAllocationUserRestriction SetupInstance(IImportedInstance importedInstance)
        {
            // The dictionary holds exactly one entry, so Single returns the row for this instance.
            return SetupManyInstances(new[] {importedInstance}).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportCostAllocationUserRestriction> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            if (instances == null || !instances.Any())
            {
                return new Dictionary<IImportedInstance, ImportExportCostAllocationUserRestriction>();
            }

            var importedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());

            return instances.ToDictionary(x => x, importedInstance =>
            {
                var ca = (ImportExportCostAllocationUserRestriction) importedInstance.Instance;
                var importedCa = new ImportExportCostAllocationUserRestriction();
                // Only the properties listed as imported for this instance are copied, so other
                // columns keep their defaults; IsDeleted is then copied whether or not it was
                // listed.
                new ObjectCopier(true).CopyProperties(ca, importedCa, EntityConfigurationHelper.GetImportedProperties(importedInstance), null);
                importedCa.IsDeleted = ca.IsDeleted;
                // Registering the new row in the hierarchy store lets ExportToClientInstances find
                // it later during UpdateMany.
                _caHierarchyStore.Add(importedCa);
                return importedCa;
            });
        }

        public void Add(ImportExportCostAllocationUserRestriction item)
        {
            this.AddMany(new[]
            {
                item
            });
        }

        public void AddMany(IReadOnlyCollection<ImportExportCostAllocationUserRestriction> entities)
        {
            // Adding is handled as an update in Update mode; there is no separate insert path.
            UpdateMany(entities);
        }

        public bool Update(ImportExportCostAllocationUserRestriction item, string id)
        {
            this.UpdateMany(new[]
            {
                item
            });
            return true;
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationUserRestriction> entities)
        {
            this.UpdateMany(entities, RestrictionUpdateMode.Update);
        }


        private void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationUserRestriction> entities, RestrictionUpdateMode mode)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            // UpdateRestrictions takes one set key per call, so rows are grouped by SetExternalId;
            // for example, rows in sets A, A and B lead to two calls.
            var groupedByCaSet = entities.GroupBy(x => x.SetExternalId).ToArray();
            // Materialization stays disabled until every group is sent, and the disabler is
            // disposed when the block ends, even if an exception is thrown.
            using (_materializeCostAllocationsHandler.GetDisabler())
            {
                foreach (var restrictionGroup in groupedByCaSet)
                {
                    // Each row is converted with its user name mapped back to a user id.
                    _caInstanceService.UpdateRestrictions(restrictionGroup.SelectMany(x => CAHierarchyConverter.ExportToClientInstances(x, _caHierarchyStore, null, _userIdStore.GetUserId(x.UserId), null)).ToArray(), restrictionGroup.Key, mode);
                }
            }
        }

        public bool Delete(string id)
        {
            // Restrictions can only be deleted by passing the instance itself.
            throw new NotSupportedException("Delete for ImportExportCostAllocationUserRestriction by ID is not supported.");
        }

        public bool Delete(ImportExportCostAllocationUserRestriction instance)
        {
            this.DeleteMany(new[]
            {
                instance
            });

            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationUserRestriction> entities)
        {
            // Deleting uses the same grouped path as updating but in Delete mode, and a null or
            // empty input returns early.
            UpdateMany(entities, RestrictionUpdateMode.Delete);
        }

    }
}
