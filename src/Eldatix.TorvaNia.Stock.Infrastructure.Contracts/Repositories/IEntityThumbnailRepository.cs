using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by EntityThumbnailDbRepository.
    /// </summary>
    public interface IEntityThumbnailRepository : IEntityRepository<EntityThumbnail>, IFindSupportRepository<EntityThumbnail>, ICustomerDeletable
    {
    }
}
