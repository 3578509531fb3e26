/*
 * Serves cost allocation structures with the change-tracking base repository as is; it takes only
 * the DbContext and resolves no related keys.
 */
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class CostAllocationStructureDbRepository
      : ChangeTrackingEntityDbRepository<CostAllocationStructure>, ICostAllocationStructureRepository
  {
    public CostAllocationStructureDbRepository(DbContext dbContext)
        : base(dbContext)
    {
    }
  }
}
