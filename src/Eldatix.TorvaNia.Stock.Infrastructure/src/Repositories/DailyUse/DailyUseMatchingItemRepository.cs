/*
 * Reads the matching catalog items of one catalog item from a blob named after that item's id. The
 * blob holds JSON with a CatalogItemIds array. Get wraps the content in a relation that keeps the
 * raw bytes, while GetOrParseMachingItems returns just the parsed ids.
 */
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Repositories.DailyUse
{
    public class DailyUseMatchingItemRepository : IDailyUseMatchingItemRepository
    {
        private const string MatchingItemsContainerName = "ssmatchingitemsfi";

        private readonly IBlobClient _blobClient;

        public DailyUseMatchingItemRepository(IBlobClient blobClient)
        {
            _blobClient = blobClient;
        }

        public IQueryable<DailyUseMatchingItemRelation> Get()
        {
            // Only lookup by a single id is supported; the queryable form throws.
            throw new NotSupportedException();
        }

        public DailyUseMatchingItemRelation Get(string itemCatalogId)
        {
            string matchingItemsString = _blobClient.DownloadText(itemCatalogId, MatchingItemsContainerName);
            // The anonymous object only gives the shape to deserialize into. Data keeps the
            // downloaded JSON text as UTF-8 bytes, and HasMatchingItems is true when at least one
            // id is listed.
            string[] matchingCatalogItemIds = JsonConvert.DeserializeAnonymousType(matchingItemsString, new { CatalogItemIds = new string[] { } }).CatalogItemIds;

            return new DailyUseMatchingItemRelation
            {
                Id = itemCatalogId,
                HasMatchingItems = matchingCatalogItemIds.Any(),
                Data = Encoding.UTF8.GetBytes(matchingItemsString)
            };
        }

        /// <summary>
        /// Downloads and parses the blob again on each call, reading the same JSON shape as Get.
        /// </summary>
        public string[] GetOrParseMachingItems(string itemCatalogId, byte[] datax = null)
        {
            return JsonConvert.DeserializeAnonymousType(_blobClient.DownloadText(itemCatalogId, MatchingItemsContainerName), new { CatalogItemIds = new string[] { } }).CatalogItemIds;
        }
    }
}
