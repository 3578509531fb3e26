using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseMatchingItemDbRepository, DailyUseMatchingItemRepository.
    /// </summary>
    public interface IDailyUseMatchingItemRepository : IReadOnlyRepository<DailyUseMatchingItemRelation>
    {
        /// <summary>
        /// The method name keeps its spelling. data defaults to null, so callers may pass only the
        /// catalog id.
        /// </summary>
        string[] GetOrParseMachingItems(string itemCatalogId, byte[] data = null);
    }
}
