/*
 * Loads every cost allocation level from the repository once, at construction, and answers lookups
 * from in-memory dictionaries after that. Levels are grouped by their set's external id, so a
 * level type name only has to be unique within one set, and the same name in two sets resolves to
 * different level ids. A single repository read feeds three maps: name to id per set, the reverse
 * id to name per set, and a flat id to value type map. Nothing refreshes these maps after the
 * constructor, so levels added later are not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class CostAllocationLevelIdStore : ICostAllocationLevelIdStore
    {
        /// <remarks>
        /// [ Key::(set)ExternalId => Value::( [ Key::(levelType)Name => Value::(Id,InternalId) ] ) ]
        /// </remarks>
        private Dictionary<string, Dictionary<string, (string Id, int InternalId)>> _idCache;
        /// <remarks>
        /// [ Key::(set)ExternalId => Value::( [ Key::(level)Id => Value::(levelType)Name ] ) ]
        /// </remarks>
        private Dictionary<string, Dictionary<string, string>> _nameCache;

        /// <summary>
        /// [ Key::(level)Id => Value::(level type) ]
        /// </summary>
        private Dictionary<string, CostAllocationValueType> _typeCache;

        private readonly ICostAllocationLevelRepository _levelRepository;

        public CostAllocationLevelIdStore(ICostAllocationLevelRepository levelRepository)
        {
            _levelRepository = levelRepository;
            // Fill runs in the constructor, so every map reflects the repository as it was when
            // the store was created.
            Fill();
        }

        private void Fill()
        {
            // The levels are read once and projected into one array per set external id; the other
            // three maps are all built from this grouping.
            var levels = _levelRepository
                .Get()
                .GroupBy(x => x.Set.ExternalId)
                .ToDictionary(
                    x => x.Key, 
                    x => x
                        .Select(
                            a => new
                            {
                                Name = a.LevelType.Name,
                                Id = a.Id,
                                Type = a.Type,
                                InternalId = a.InternalId
                            })
                        .ToArray());

            // All sets are flattened into this map, so a level id appearing in two sets would make
            // ToDictionary throw; names are scoped per set, but ids must be unique across all of
            // them.
            _typeCache = levels
                .SelectMany(x => x.Value)
                .ToDictionary(x => x.Id, x => x.Type);

            _idCache = levels
                .ToDictionary(
                    x => x.Key, 
                    y =>  y.Value
                        .ToDictionary(a => a.Name, a => (a.Id, a.InternalId)));

            // This reverse map is built from _idCache rather than from the repository, so both
            // directions always hold the same levels for each set.
            _nameCache = _idCache
                .ToDictionary(
                    x => x.Key, 
                    x => x.Value
                        .ToDictionary(a => a.Value.Id, a => a.Key));
        }

        public string GetLevelId(string levelTypeName, string setExternalId)
        {
            // Both keys are null-checked first because Dictionary lookups throw on a null key, and
            // any miss returns null. For example, name "Region" in set "S1" returns the Id stored
            // for that pair, while "Region" in an unknown set returns null.
            return setExternalId != null && _idCache.ContainsKey(setExternalId)
                ? (levelTypeName != null && _idCache[setExternalId].ContainsKey(levelTypeName)
                    ? _idCache[setExternalId][levelTypeName].Id
                    : null)
                : null;
        }

        public int GetLevelInternalId(string levelTypeName, string setExternalId)
        {
            // This is the same lookup as GetLevelId, but a miss returns 0, so a caller cannot tell
            // an unknown level from a stored InternalId of 0.
            return setExternalId != null && _idCache.ContainsKey(setExternalId)
                ? (levelTypeName != null && _idCache[setExternalId].ContainsKey(levelTypeName)
                    ? _idCache[setExternalId][levelTypeName].InternalId
                    : 0)
                : 0;
        }

        public string GetLevelTypeName(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            // Level ids have no global index here, so each set's map is scanned in dictionary
            // enumeration order, and the first set holding the id supplies the name.
            foreach (var v in _nameCache.Values)
            {
                if (v.ContainsKey(id))
                {
                    return v[id];
                }
            }

            return null;
        }

        public bool IsTextLevel(string id)
        {
            // A null or unknown id counts as not text.
            return id != null && _typeCache.ContainsKey(id) && _typeCache[id] == CostAllocationValueType.Text;
        }

        public string GetCASetExternalId(string levelId)
        {
            // When no set matches, FirstOrDefault gives a default KeyValuePair whose Key is null,
            // so an unknown level id returns null.
            return _nameCache
                .Where(x => x.Value.ContainsKey(levelId))
                .FirstOrDefault().Key;
        }

        public IReadOnlyCollection<string> GetIds()
        {
            // The level ids of every set are copied into a new array, which the caller can keep
            // after the caches change.
            return _nameCache.Values
                .SelectMany(x => x.Keys)
                .ToArray();
        }
    }
}
