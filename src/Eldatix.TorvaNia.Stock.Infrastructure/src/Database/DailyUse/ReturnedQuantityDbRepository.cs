/*
 * Stores returned quantities with change tracking, and gives each new one an id when none was
 * supplied.
 */
using System;
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class ReturnedQuantityDbRepository : ChangeTrackingEntityDbRepository<ReturnedQuantity>, IReturnedQuantityRepository
    {
        public ReturnedQuantityDbRepository(DbContext dataContext) : base(dataContext)
        {
        }

        public override void Add(ReturnedQuantity item)
        {
            // Only a null or empty id is replaced with a new GUID string; a supplied id is kept,
            // so duplicates are left to the store.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }

            base.Add(item);
        }
    }
}
