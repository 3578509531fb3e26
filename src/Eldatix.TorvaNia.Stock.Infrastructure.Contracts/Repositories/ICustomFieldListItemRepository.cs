using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CustomFieldListItemDbRepository.
    /// </summary>
    public interface ICustomFieldListItemRepository : IEntityRepository<CustomFieldListItem>, IFindSupportRepository<CustomFieldListItem>, ICustomerDeletable
    {
    }
}
