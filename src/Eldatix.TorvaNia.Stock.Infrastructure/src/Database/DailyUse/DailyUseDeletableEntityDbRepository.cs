/*
 * Base for daily-use repositories whose DeleteAll removes rows outright, optionally sparing given
 * ids.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Tracking;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public abstract class DailyUseDeletableEntityDbRepository<T> : ChangeTrackingEntityDbRepository<T> where T : EntityBase
    {
        public DailyUseDeletableEntityDbRepository(DbContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns how many entities were marked deleted, not the save result; a null or empty
        /// filter removes every row, e.g. ids A, B, C with filter [B] gives 2.
        /// </summary>
        public override int DeleteAll(string[] idsExcludeFilter = null)
        {
            var deleteCount = 0;
            var ids =
                Get()
                    .Select(x=>x.Id);

            if (idsExcludeFilter != null && idsExcludeFilter.Any())
            {
                ids = ids.Where(x => idsExcludeFilter.Contains(x) == false);
            }

            // ToArray finishes the id query before entities are loaded and marked.
            foreach (var id in ids.ToArray())
            {
                var entity = Get(id);
                DbContext.Entry(entity).State = EntityState.Deleted;
                deleteCount++;
            }
            SaveChanges();

            return deleteCount;
        }
    }
}
