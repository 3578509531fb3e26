using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ItemCustomFieldValueDbRepository.
    /// </summary>
    public interface IItemCustomFieldValueRepository : IEntityRepository<ItemCustomFieldValue>, IFindSupportRepository<ItemCustomFieldValue>, ICustomerDeletable
    {
    }
}
