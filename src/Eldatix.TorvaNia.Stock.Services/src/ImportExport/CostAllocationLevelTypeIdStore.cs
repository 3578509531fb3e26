/*
 * Builds two separate two-way mappings at construction: level type name to id, and set external id
 * to set id, each with its reverse. Each repository is read once in Fill. Every lookup after that
 * is a dictionary check that returns null for a null or unknown key.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class CostAllocationLevelTypeIdStore : ICostAllocationLevelTypeIdStore
    {
        private IDictionary<string, string> _idCache;
        private IDictionary<string, string> _nameCache;
        private IDictionary<string, string> _setIdCache;
        private IDictionary<string, string> _setExtIdCache;
        private readonly ICostAllocationLevelTypeRepository _levelTypeRepository;
        private readonly ICostAllocationSetRepository _caSetRepository;

        public CostAllocationLevelTypeIdStore(ICostAllocationLevelTypeRepository levelTypeRepository, ICostAllocationSetRepository caSetRepository)
        {
            _levelTypeRepository = levelTypeRepository;
            _caSetRepository = caSetRepository;
            Fill();
        }

        private void Fill()
        {
            // The map is keyed by Name, so two level types with the same name make ToDictionary
            // throw during construction.
            _idCache = _levelTypeRepository
                .Get()
                .Select(x => new
                {
                    Id = x.Id,
                    Name = x.Name
                })
                .ToDictionary(x => x.Name, x => x.Id);

            // Reversing the map requires the ids to be unique as well; deriving it from _idCache
            // keeps both directions in step.
            _nameCache = _idCache.ToDictionary(x => x.Value, x => x.Key);
            
            // The map is keyed by ExternalId, so a duplicate external id throws here just as a
            // duplicate name does above.
            _setIdCache = _caSetRepository
                .Get()
                .Select(x => new
                {
                    Id = x.Id,
                    ExternalId = x.ExternalId
                })
                .ToDictionary(x => x.ExternalId, x => x.Id);

            _setExtIdCache = _setIdCache.ToDictionary(x => x.Value, x => x.Key);
        }

        public string GetLevelTypeId(string name)
        {
            // The null check comes first because ContainsKey throws on a null key; the three
            // getters below follow the same pattern.
            return name != null && _idCache.ContainsKey(name)
                ? _idCache[name]
                : null;
        }

        public string GetLevelTypeName(string id)
        {
            return id != null && _nameCache.ContainsKey(id)
                ? _nameCache[id]
                : null;
        }

        public string GetSetId(string externalId)
        {
            return externalId != null && _setIdCache.ContainsKey(externalId)
                ? _setIdCache[externalId]
                : null;
        }

        public string GetSetExternalId(string setId)
        {
            return setId != null && _setExtIdCache.ContainsKey(setId)
                ? _setExtIdCache[setId]
                : null;
        }
    }
}
