using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// A <see cref="StoreIIdentifyableTypeToDatabaseCommand{TEntity}"/> for storing <see cref="Stock.DailyUse.IPickRelatedEntity"/>
    /// entities.
    /// </summary>
    /// <typeparam name="T">The pick related entity type.</typeparam>
    internal class StorePickRelatedEntityToDatabaseCommand<T> : StoreIIdentifyableTypeToDatabaseCommand<T> where T : class, IIdentifyableType, IModifyableType, ISoftDeleteEntity, new()
    {
        /// <summary>
        /// Constructs a new instance of <see cref="StorePickRelatedEntityToDatabaseCommand{T}"/>.
        /// </summary>
        /// <param name="dbContext">The <see cref="IDbContext"/>.</param>
        /// <param name="entitiesProvider">The entities to save/update against.</param>
        /// <param name="logContext">The <see cref="ILoggingContext"/>.</param>
        /// <param name="customerId">The id of the customer the logon'ed user is associated with.</param>
        /// <param name="deviceId">The id of the device the logon'ed user is associated with.</param>
        public StorePickRelatedEntityToDatabaseCommand(
            Func<IDbContext> dbContext,
            Func<IEnumerable<T>> entitiesProvider,
            ILoggingContext logContext,
            int customerId,
            string deviceId
        ) : base(
            dbContext,
            entitiesProvider,
            logContext,
            customerId,
            deviceId
        )
        {
        }

        /// <inheritdoc />
        protected override Dictionary<string, T> GetCache(IDbContext dbContext, T[] dataArray)
        {
            // Only the key and the change markers are read, so full rows are never loaded just to
            // compare them.
            var dbEntities = dbContext.Set<T>();

            var cachedQuery = dbEntities.Select(x => new { x.Id, x.Version, x.LastModified }).AsQueryable();

            // Below ContainsQueryLimit the query is narrowed to the incoming ids. At or above it,
            // every row of the set is read, and the cache may then hold ids that are not in the
            // batch.
            if (dataArray.Length < ContainsQueryLimit)
            {
                // The HashSet drops duplicate ids before they go into the translated Contains
                // filter.
                var ids = new HashSet<string>(dataArray.Select(x => x.Id));

                cachedQuery = cachedQuery.Where(x => ids.Contains(x.Id));
            }

            // Project the results to make sure no tracked entities are returned.
            var cache = cachedQuery.ToDictionary(x => x.Id, x => new T { Id = x.Id, Version = x.Version, LastModified = x.LastModified });
            // A key missing from this cache means the entity is not yet in the database.
            return cache;
        }

        /// <inheritdoc />
        protected override void OnUpdateEntity(T entity, T cachedEntity)
        {
            // NOP
        }
    }
}
