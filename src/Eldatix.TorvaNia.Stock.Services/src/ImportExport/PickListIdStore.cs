/*
 * Caches pick list identifiers for import/export, loading all pick lists once in the constructor
 * into a map from ExternalId to Id and its reverse; lookups return null for null or unknown keys.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class PickListIdStore : IPickListIdStore
    {
        private IDictionary<string, string> _idCache;
        private IDictionary<string, string> _nameCache;

        private readonly IPickListRepository _pickListRepository;

        public PickListIdStore(IPickListRepository pickListRepository)
        {
            _pickListRepository = pickListRepository;
            Fill();
        }

        private void Fill()
        {
            // A duplicate or null ExternalId makes ToDictionary throw during construction.
            _idCache = _pickListRepository.Get()
                .Select(x => new
                {
                    x.Id,
                    x.ExternalId
                })
                .ToDictionary(x => x.ExternalId, x => x.Id);
            // The reverse map is keyed by Id and holds ExternalId, which GetItemExternalId
            // returns; it needs pick list Ids to be unique.
            _nameCache = _idCache.ToDictionary(x => x.Value, x => x.Key);
        }

        public string GetItemId(string externalId)
        {
            if (externalId == null || _idCache.ContainsKey(externalId) == false)
            {
                return null;
            }

            return _idCache[externalId];
        }

        public string GetItemExternalId(string id)
        {
            if (id == null || _nameCache.ContainsKey(id) == false)
            {
                return null;
            }

            return _nameCache[id];
        }
    }
}
