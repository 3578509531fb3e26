/*
 * Helpers for seeding entity data. Fill stamps a new entity with audit fields and a customer id.
 * The AddOrIgnore overloads add only items whose Id is not already stored: one checks Id and
 * customer, the other checks Id alone.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Infrastructure.EntityFramework
{
    public static class DbSetExtensions
    {
        private const string System = "system";
        /// <summary>
        /// CreatedOn and LastModified share one UtcNow reading. The same entity is returned, so
        /// calls can chain into AddOrIgnore.
        /// </summary>
        public static T Fill<T>(this T entity, int customerId) where T : Entity
        {
            entity.CreatedOn = entity.LastModified = DateTimeOffset.UtcNow;
            entity.Version = 1;
            entity.CreatedBy = entity.ModifiedBy = System;
            entity.CustomerId = customerId;
            return entity;
        }

        public static void AddOrIgnore<T>(this DbSet<T> dbSet, int customerId, params T[] items) where T : Entity
        {
            foreach (var item in items)
            {
                // Any runs as a database query, so only saved rows count; repeated Ids within
                // items, or rows added but not yet saved, are not seen as existing.
                if (!dbSet.Any(entity => entity.Id == item.Id && entity.CustomerId == customerId))
                {
                    dbSet.Add(item);
                }
            }
        }

        public static void AddOrIgnore<T>(this DbSet<T> dbSet, params T[] items) where T : class, IIdentifyableType
        {
            foreach (var item in items)
            {
                if (!dbSet.Any(entity => entity.Id == item.Id))
                {
                    dbSet.Add(item);
                }
            }
        }
    }
}
