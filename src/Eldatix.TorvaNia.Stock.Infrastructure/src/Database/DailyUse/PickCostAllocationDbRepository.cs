/*
 * Stores pick cost allocations with change tracking inherited from
 * ChangeTrackingEntityDbRepository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    /// <summary>
    /// Adds no members of its own; the administration subclass overrides its add and update hooks.
    /// </summary>
    public class PickCostAllocationDbRepository : ChangeTrackingEntityDbRepository<PickCostAllocation>, IPickCostAllocationRepository
    {
        public PickCostAllocationDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
