/*
 * Holds the mapping between set id and external id in both directions, read once from the
 * repository. It also keeps a map from pick list id to set id that starts empty and is filled only
 * through AddSetForPickList while the store lives. A pick list must be registered before
 * GetSetForPickList can return its set.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class CostAllocationSetIdStore : ICostAllocationSetIdStore
    {
        private IDictionary<string, string> _idCache;
		private IDictionary<string, string> _externalCache;
		private IDictionary<string, string> _idToSetId;
		private readonly ICostAllocationSetRepository _setRepository;

        public CostAllocationSetIdStore(ICostAllocationSetRepository setRepository)
		{
            // This map is created before Fill and never touched by it, so pick list entries come
            // only from callers, not from repository data.
            _idToSetId = new Dictionary<string, string>();
            _setRepository = setRepository;
            Fill();
        }

		private void Fill()
        {
            // The map is keyed by Id, and the reverse map built next is keyed by ExternalId, so
            // duplicate external ids make construction throw.
            _idCache = _setRepository
                .Get()
                .Select(x => new
                {
                    Id = x.Id,
                    ExternalId = x.ExternalId
                })
                .ToDictionary(x => x.Id, x => x.ExternalId);

            _externalCache = _idCache.ToDictionary(x => x.Value, x => x.Key);
        }

        public string GetSetExternalId(string setId)
        {
            return setId != null && _idCache.ContainsKey(setId)
                ? _idCache[setId]
                : null;
        }

        public string GetSetId(string externalId)
        {
            return externalId != null && _externalCache.ContainsKey(externalId)
                ? _externalCache[externalId]
                : null;
        }

        public void AddSetForPickList(string pickListId, string caSetId)
        {
            // The first set registered for a pick list wins; later calls with the same pick list
            // id are ignored rather than overwriting the entry or throwing.
            if (!_idToSetId.ContainsKey(pickListId))
            {
                _idToSetId.Add(pickListId, caSetId);
            }
        }

        public string GetSetForPickList(string pickListId)
        {
            // A pick list that was never registered returns null.
            return _idToSetId.ContainsKey(pickListId) 
                ? _idToSetId[pickListId] 
                : null;
        }
    }
}
