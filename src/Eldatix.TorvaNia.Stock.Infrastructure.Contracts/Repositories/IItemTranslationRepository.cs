using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ItemTranslationDbRepository.
    /// </summary>
    public interface IItemTranslationRepository : IEntityRepository<ItemTranslation>, IFindSupportRepository<ItemTranslation>, ICustomerDeletable
    {
    }
}
