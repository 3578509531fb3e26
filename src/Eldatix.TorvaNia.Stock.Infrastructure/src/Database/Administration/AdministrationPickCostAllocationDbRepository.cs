/*
 * Persists pick cost allocations for administration callers while keeping the audit values the
 * caller already put on the item. Each override copies the audit fields, runs the base hook, then
 * writes back every copied value that was not null.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.Administration
{
    public class AdministrationPickCostAllocationDbRepository : PickCostAllocationDbRepository
    {
        public AdministrationPickCostAllocationDbRepository(DbContext dbContext) : base(dbContext)
        {
        }

        protected override void OnAdd(PickCostAllocation item)
        {
            //keep audit data
            var itemCreatedOn = item.CreatedOn;
            var loggedInUser = item.CreatedBy;
            var itemLastModifiedBy = item.ModifiedBy;

            // The audit fields are captured before this call so that what the base hook writes to
            // them can be undone afterwards.
            base.OnAdd(item);

            //restore audit data
            item.CreatedOn = itemCreatedOn ?? item.CreatedOn;
            item.CreatedBy = loggedInUser ?? item.CreatedBy;
            item.ModifiedBy = itemLastModifiedBy ?? item.ModifiedBy;
        }

        protected override void OnUpdate(PickCostAllocation item)
        {
            //Keep audit data
            var loggedInUser = item.ModifiedBy;

            // Only ModifiedBy is kept on update; LastModified and the other fields keep what the
            // base hook set.
            base.OnUpdate(item);

            //restore audit data
            item.ModifiedBy = loggedInUser ?? item.ModifiedBy;
        }
    }
}
