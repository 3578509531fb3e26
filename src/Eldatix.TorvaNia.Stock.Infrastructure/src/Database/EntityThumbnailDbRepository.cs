using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  /// <summary>
  /// Thumbnails are change-tracked but have no related keys to resolve before saving.
  /// </summary>
  public class EntityThumbnailDbRepository : ChangeTrackingEntityDbRepository<EntityThumbnail>, IEntityThumbnailRepository
  {
    public EntityThumbnailDbRepository(DbContext dbContext)
        : base(dbContext)
    {
    }
  }
}
