/*
 * Reads matching-item relations and turns their stored bytes into a list of catalog item ids.
 */
using System.Text;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class DailyUseMatchingItemDbRepository :
        ReadOnlyDbRepository<DailyUseMatchingItemRelation>,
        IDailyUseMatchingItemRepository
    {
        public DailyUseMatchingItemDbRepository(System.Data.Entity.DbContext dbContext) : base(dbContext)
        {
        }

        public string[] GetOrParseMachingItems(string itemCatalogId, byte[] data = null)
        {
            // Passing data skips the database read; otherwise the relation is loaded by
            // itemCatalogId and its Data bytes are used.
            data = data ?? Get(itemCatalogId).Data;
            // The anonymous object only gives the expected JSON shape. Example:
            // {"CatalogItemIds":["a","b"]} yields ["a","b"].
            var serializedData = new {CatalogItemIds = new string[0]};
            var json = Encoding.UTF8.GetString(data);

            return JsonConvert.DeserializeAnonymousType(json, serializedData).CatalogItemIds;
        }
    }
}
