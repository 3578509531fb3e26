/*
 * Caches item identifiers in memory for import/export lookups, loading every item from the
 * repository once in the constructor and never refreshing. Three dictionaries serve the lookups:
 * ExternalId to internal id, Id and lot tracking flag; Id back to internal id and ExternalId; and
 * Id to lot tracking flag. Each getter returns a default (null, 0 or false) for a null or unknown
 * key instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ItemIdStore : IItemIdStore
    {
        private IDictionary<string, (int InternalId, string Id, bool HasLotNumbersTracking)> _idCache;
        private IDictionary<string, (int InternalId, string Id)> _externalIdCache;
        private IDictionary<string, bool> _lotNumberTrackingCache;

        private readonly IItemRepository _itemRepository;

        public ItemIdStore(IItemRepository itemRepository)
        {
            _itemRepository = itemRepository;
            Fill();
        }

        private void Fill()
        {
            // ToDictionary throws during construction if two items share an ExternalId or if one
            // has a null ExternalId.
            _idCache = _itemRepository.Get()
                .Select(x => new
                {
                    x.InternalId,
                    x.Id,
                    x.ExternalId,
                    x.HasLotNumbersTracking
                })
                .ToDictionary(x => x.ExternalId, x => (x.InternalId, x.Id, x.HasLotNumbersTracking));
            // The tuple element named Id here holds the ExternalId (x.Key), which is what
            // GetItemExternalId returns.
            _externalIdCache = _idCache.ToDictionary(x => x.Value.Item2, x => (x.Value.Item1, x.Key));

            // Keyed by item Id, like the cache above, so both need Ids to be unique.
            _lotNumberTrackingCache = _idCache.ToDictionary(x => x.Value.Item2, y => y.Value.Item3);
        }

        public string GetItemId(string externalId)
        {
            if (externalId == null || _idCache.ContainsKey(externalId) == false)
            {
                return null;
            }

            return _idCache[externalId].Id;
        }

        public string GetItemExternalId(string id)
        {
            if (id == null || _externalIdCache.ContainsKey(id) == false)
            {
                return null;
            }

            return _externalIdCache[id].Id;
        }

        public int GetItemInternalIdByExternalId(string externalId)
        {
            if (externalId == null || _idCache.ContainsKey(externalId) == false)
            {
                // An unknown or null external id gives 0.
                return 0;
            }

            return _idCache[externalId].InternalId;
        }

        public bool HasLotTracking(string id)
        {
            if (id == null || _lotNumberTrackingCache.ContainsKey(id) == false)
            {
                return false;
            }

            return _lotNumberTrackingCache[id];
        }
    }
}
