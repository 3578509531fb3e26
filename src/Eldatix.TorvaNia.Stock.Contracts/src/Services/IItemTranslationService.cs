using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The translations of item descriptions.
    /// </summary>
    public interface IItemTranslationService : IEntityService<ItemTranslation>
    {
        ItemTranslation AddOrUpdate(Item item, string cultureCode, string translation);

        ItemTranslation AddOrUpdate(string itemId, string cultureCode, string translation);

        void AddOrUpdateMany(string cultureCode, IReadOnlyCollection<(Item, string)> itemTranslations);
    }
}
