/*
 * Holds imported cost allocation hierarchy entities in memory by id, and finds the name of a
 * hierarchy step from a set's external id and a 1-based level. Step names come from the level
 * repository, which is read once per set and cached in _setValues, and later calls for the same
 * set reuse that list. Add gives an entity without an id a new GUID and replaces any entity
 * already stored under the same id.
 */
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class CostAllocationHierarchyStore : ICostAllocationHierarchyStore
    {
        private readonly ICostAllocationLevelRepository _levelRepository;
        private readonly IDictionary<string, ImportExportCostAllocationHierarchy> _entityCache = new Dictionary<string, ImportExportCostAllocationHierarchy>();
        private readonly IDictionary<string, List<string>> _setValues = new Dictionary<string, List<string>>();

        public CostAllocationHierarchyStore(ICostAllocationLevelRepository levelRepository)
        {
            _levelRepository = levelRepository;
        }

        public void Add(ImportExportCostAllocationHierarchy entity)
        {
            if (string.IsNullOrWhiteSpace(entity.Id))
            {
                // The generated id is written back onto the entity, so the caller can read it
                // after Add.
                entity.Id = System.Guid.NewGuid().ToString();
            }

            _entityCache[entity.Id] = entity;
        }

        public ImportExportCostAllocationHierarchy GetById(string id)
        {
            // Unknown ids give null; a null id throws, because Dictionary rejects null keys.
            if (!_entityCache.ContainsKey(id))
            {
                return null;
            }

            return _entityCache[id];
        }

        public string GetStepName(string setExternalId, int level)
        {
            Fill(setExternalId);

            // level is 1-based: with three hierarchy levels, level 1 reads index 0 and level 4
            // gives null, while level 0 or below reaches the indexer with a negative index, which
            // throws.
            if (!_setValues.ContainsKey(setExternalId) ||
                _setValues[setExternalId].Count() < level)
            {
                return null;
            }

            return _setValues[setExternalId][level - 1];
        }

        private void Fill(string setExternalId)
        {
            if (_setValues.ContainsKey(setExternalId))
            {
                return;
            }

            // The entry is added first and then replaced by the query result; a set with no
            // hierarchy levels is still cached as an empty list and is not queried again.
            _setValues.Add(setExternalId, new List<string>());

            // Only hierarchy levels count, in ascending Order.
            _setValues[setExternalId] = _levelRepository.Get()
                   .Where(x => x.Set.ExternalId == setExternalId && x.Type == Lookups.CostAllocationValueType.Hierarchy)
                   .Select(x => new
                   {
                       Name = x.LevelType.Name,
                       Order = x.Order
                   })
                   .OrderBy(x => x.Order)
                   .Select(x => x.Name)
                   .ToList();
        }
    }
}
