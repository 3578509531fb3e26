/*
 * Exposes cost allocation hierarchies as import/export records. Reads take each cost allocation
 * set, load its hierarchy through the instance service, and flatten it into records tagged with
 * the set's external id. Writes group records by that id, convert each group back into client
 * instances using the hierarchy store, and pass them to UpdateHierarchy or DeleteHierarchy inside
 * the scope returned by GetDisabler(false). SetupManyInstances copies imported records into new
 * objects and adds them to that same store, which the write-side conversions then receive. Adding
 * goes through the update path.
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
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportCostAllocationHierarchyService : 
        ImportExportCostAllocationServiceBase, IImportExportCostAllocationHierarchyService
    {
        private readonly IMaterializeCostAllocationsHandler _materializeCostAllocationsHandler;

        public ImportExportCostAllocationHierarchyService(
            IAdministrationCostAllocationInstanceService service, 
            ICostAllocationSetRepository costAllocationSetRepository, 
            ICostAllocationDefinitionRepository definitionRepository, 
            ICostAllocationHierarchyStore allocationHierarchyStore,
            IMaterializeCostAllocationsHandler materializeCostAllocationsHandler) : base(service, costAllocationSetRepository, definitionRepository, allocationHierarchyStore)
        {
            _materializeCostAllocationsHandler = materializeCostAllocationsHandler;
        }

        /// <summary>
        /// Counts by building the full list through GetMany, which loads every set's hierarchy.
        /// </summary>
        public int Count()
        {
            return Get().Count();
        }

        public IQueryable<ImportExportCostAllocationHierarchy> Get()
        {
            return GetMany().AsQueryable();
        }

        public IReadOnlyCollection<ImportExportCostAllocationHierarchy> GetMany()
        {
            // ToArray runs the set query to the end before any per-set hierarchy calls begin.
            var getSets = _caSetRepository.Get().Select(x => new { x.Id, x.ExternalId }).ToArray();
            var hierarchyDtos = new List<ImportExportCostAllocationHierarchy>();
            foreach (var set in getSets)
            {
                // One GetHierarchy call is made per set, so three sets mean three calls.
                var instances = _caInstanceService.GetHierarchy(set.ExternalId);
                hierarchyDtos.AddRange(CAHierarchyConverter.ClienInstancesToExport(instances, set.ExternalId));
            }

            return hierarchyDtos;
        }

        public ImportExportCostAllocationHierarchy SetupInstance(IImportedInstance importedInstance)
        {
            // A one-element array yields a one-entry dictionary, which Single unwraps.
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportCostAllocationHierarchy> SetupManyInstances(
            IReadOnlyCollection<IImportedInstance> instances)
        {
            // Null or empty input returns an empty dictionary, and nothing is added to the store.
            if (instances == null || !instances.Any())
            {
                return new Dictionary<IImportedInstance, ImportExportCostAllocationHierarchy>();
            }

            // The property list comes from the first instance and is applied to every instance.
            var importedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());
            // ToDictionary throws if the same instance key appears twice.
            var result = instances.ToDictionary(
                x => x,
                importedInstance =>
                {
                    // The cast throws if Instance is not an ImportExportCostAllocationHierarchy.
                    var dto = (ImportExportCostAllocationHierarchy) importedInstance.Instance;
                    var target = new ImportExportCostAllocationHierarchy();
                    new ObjectCopier(true).CopyProperties(dto, target, importedProperties);
                    // IsDeleted is set explicitly, whether or not it is among the imported
                    // properties.
                    target.IsDeleted = dto.IsDeleted;
                    // Adding to the store makes the copy available to later conversions, which are
                    // given _caHierarchyStore.
                    _caHierarchyStore.Add(target);
                    return target;
                });

            return result;
        }

        public void Add(ImportExportCostAllocationHierarchy item)
        {
            AddMany(new[] { item });
        }

        public void AddMany(IReadOnlyCollection<ImportExportCostAllocationHierarchy> entities)
        {
            // No separate insert path exists, so new records follow the same route as updates.
            UpdateMany(entities);
        }

        public bool Update(ImportExportCostAllocationHierarchy item, string id)
        {
            UpdateMany(new[] { item });
            // The id argument is ignored, and the result is true unless UpdateMany throws.
            return true;
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationHierarchy> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            // For example, four records in two sets produce two UpdateHierarchy calls, one per set
            // key.
            var casGroupedBySetExternalId = entities.GroupBy(x => x.SetExternalId).ToArray();

            // The using block disposes the disabler when the loop ends, even if an update throws.
            using (_materializeCostAllocationsHandler.GetDisabler(false))
            {
                foreach (var dtoGroup in casGroupedBySetExternalId)
                {
                    // The last three converter arguments are passed as null.
                    var instances = dtoGroup
                        .SelectMany(x => CAHierarchyConverter.ExportToClientInstances(x, _caHierarchyStore, null, null, null))
                        .ToArray();

                    _caInstanceService.UpdateHierarchy(instances, dtoGroup.Key);
                }
            }
        }

        public bool Delete(string id)
        {
            throw new System.NotSupportedException(
                "Delete for ImportExportCostAllocationHierarchy by ID is not supported.");
        }

        public bool Delete(ImportExportCostAllocationHierarchy instance)
        {
            // The result is true unless DeleteMany throws.
            DeleteMany(new[] { instance });
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationHierarchy> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            // Same grouping as UpdateMany, so one DeleteHierarchy call is made per set external
            // id.
            var casGroupedBySetExternalId = entities.GroupBy(x => x.SetExternalId).ToArray();

            using (_materializeCostAllocationsHandler.GetDisabler(false))
            {
                foreach (var dtoGroup in casGroupedBySetExternalId)
                {
                    var instances = dtoGroup
                        .SelectMany(x => CAHierarchyConverter.ExportToClientInstances(x, _caHierarchyStore, null, null, null))
                        .ToArray();

                    _caInstanceService.DeleteHierarchy(instances, dtoGroup.Key);
                }
            }
        }
    }
}
