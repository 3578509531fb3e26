/*
 * Stores item location assignments and can reverse a soft delete. Undelete stamps the current user
 * and time, clears IsDeleted, bumps Version and saves in one step.
 */
using System;
using System.Data.Entity;
using System.Threading;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class DailyUseItemLocationAssignmentRepository : DailyUseChangeSensitiveEntityDbRepository<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentRepository
    {
        public DailyUseItemLocationAssignmentRepository(DbContext dbContext) : base(dbContext)
        {
        }

        public virtual bool Undelete(string id)
        {
            var item = Get(id);
            item.ModifiedBy = Thread.CurrentPrincipal.GetUserName();
            item.LastModified = DateTimeOffset.UtcNow;
            item.IsDeleted = false;

            // The entry is marked modified by hand so the save writes the row even if it was not
            // tracked as changed.
            DbContext.Entry(item).State = EntityState.Modified;
            // The original Version is pinned to the loaded value before the increment. The save
            // then writes Version + 1, and Entity Framework compares against the old value
            // wherever Version is a concurrency token.
            DbContext.Entry(item).OriginalValues["Version"] = item.Version;
            item.Version = item.Version + 1;

            return SaveChanges();
        }
    }
}
