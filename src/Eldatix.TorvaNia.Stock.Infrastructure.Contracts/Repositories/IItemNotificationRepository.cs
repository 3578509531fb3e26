using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ItemNotificationRepository.
    /// </summary>
    public interface IItemNotificationRepository : IEntityRepository<ItemNotification>, IFindSupportRepository<ItemNotification>, ICustomerDeletable
    {
        /// <summary>
        /// Returns a single notification for an item id rather than a query or list.
        /// </summary>
        ItemNotification GetByItemId(string itemId);
    }
}
