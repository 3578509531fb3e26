/*
 * Loads every cost allocation definition once, in the constructor, and keeps them in memory for
 * import and export. Each definition is keyed by its value, level type name and set external id.
 * _idCache maps that triple to the id, and _nameCache maps the id back to the triple.
 * GetDefinitionId resolves a triple to an id and falls back to a definition of the same set and
 * level type that allows custom values, so a value with no definition of its own still gets an id.
 */
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class CostAllocationDefinitionIdStore : ICostAllocationDefinitionIdStore
    {
        private List<DefinitionItem> _definitionCache;
        /// <summary>
        /// The key order is value, level type name, set external id; two definitions that share all
        /// three make ToDictionary throw during Fill.
        /// </summary>
        private IDictionary<ValueTuple<string, string, string>, string> _idCache;
        private IDictionary<string, ValueTuple<string, string, string>> _nameCache;
        private readonly ICostAllocationDefinitionRepository _definitionRepository;

        /// <summary>
        /// Scans the list rather than the dictionaries; an unknown or null id gives false.
        /// </summary>
        public bool IsCustomValueAllowed(string id)
        {
            return _definitionCache.FirstOrDefault(x => x.Id == id)?.AllowCustomValue ?? false;
        }

        public CostAllocationDefinitionIdStore(ICostAllocationDefinitionRepository definitionRepository)
        {
            _definitionRepository = definitionRepository;
            Fill();
        }

        private void Fill()
        {
            // Level type name and set external id are read through each definition's Level, so
            // every loaded definition needs Level, LevelType and Set.
            _definitionCache = _definitionRepository
                .Get()
                .Select(x => new DefinitionItem
                {
                    Id = x.Id,
                    Value = x.Value,
                    AllowCustomValue = x.AllowCustomValue,
                    LevelTypeName = x.Level.LevelType.Name,
                    SetExternalId = x.Level.Set.ExternalId,
                })
                .ToList();

            _idCache = _definitionCache
                .Select(x => new { x.Id, x.Value, x.LevelTypeName, x.SetExternalId })
                .ToDictionary(x => new ValueTuple<string, string, string>(x.Value, x.LevelTypeName, x.SetExternalId), x => x.Id);

            // Inverts _idCache; a repeated id would make this ToDictionary throw.
            _nameCache = _idCache
                .ToDictionary(x => x.Value, x => x.Key);
        }

        public string GetDefinitionId(string value, string levelTypeName, string setExternalId)
        {
            if (_idCache.ContainsKey(new ValueTuple<string, string, string>(value, levelTypeName, setExternalId)))
            {
                return _idCache[new ValueTuple<string, string, string>(value, levelTypeName, setExternalId)];
            }

            // Fallback: if value X has no definition in set S at level type L, this returns the
            // first definition in S at L that allows custom values, or null if there is none.
            return _definitionCache
                .FirstOrDefault(x => x.SetExternalId == setExternalId &&
                                     x.LevelTypeName == levelTypeName &&
                                     x.AllowCustomValue)
                ?.Id;
        }

        /// <summary>
        /// Gives null for a null or unknown id; otherwise returns the same triple used as the key
        /// in _idCache.
        /// </summary>
        public (string value, string levelTypeName, string setExternalId)? GetDefinitionNames(string id)
        {
            if (id == null ||
                !_nameCache.ContainsKey(id))
            {
                return null;
            }

            return _nameCache[id];
        }

        /// <summary>
        /// Returns an array copy of every loaded definition id.
        /// </summary>
        public IReadOnlyCollection<string> GetIds()
        {
            return _nameCache.Keys.ToArray();
        }

        private class DefinitionItem
        {
            public string Id { get; set; }
            public string Value { get; set; }
            public bool AllowCustomValue { get; set; }
            public string LevelTypeName { get; set; }
            public string SetExternalId { get; set; }
        }
    }
}
