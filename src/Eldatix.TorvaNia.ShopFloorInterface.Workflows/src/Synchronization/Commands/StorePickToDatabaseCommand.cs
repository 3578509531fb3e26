using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// A <see cref="StoreIIdentifyableTypeToDatabaseCommand{TEntity}"/> for storing <see cref="Pick"/>
    /// entities.
    /// </summary>
    internal class StorePickToDatabaseCommand : StoreIIdentifyableTypeToDatabaseCommand<Pick>
    {
        /// <summary>
        /// Constructs a new instance of <see cref="StorePickToDatabaseCommand"/>.
        /// </summary>
        /// <param name="dbContext">The <see cref="IDbContext"/>.</param>
        /// <param name="entitiesProvider">The entities to save/update against.</param>
        /// <param name="logContext">The <see cref="ILoggingContext"/>.</param>
        /// <param name="customerId">The id of the customer the logon'ed user is associated with.</param>
        /// <param name="deviceId">The id of the device the logon'ed user is associated with.</param>
        public StorePickToDatabaseCommand(
            Func<IDbContext> dbContext,
            Func<IEnumerable<Pick>> entitiesProvider,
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
        protected override Dictionary<string, Pick> GetCache(IDbContext dbContext, Pick[] dataArray)
        {
            var dbEntities = dbContext.Set<Pick>();

            // CreatedIn is read along with the change markers so that OnUpdateEntity can carry the
            // stored value over.
            var cachedQuery = dbEntities.Select(x => new { x.Id, x.Version, x.LastModified, x.CreatedIn }).AsQueryable();

            // Below ContainsQueryLimit only the incoming ids are queried; otherwise the whole Pick
            // set is read into the cache.
            if (dataArray.Length < ContainsQueryLimit)
            {
                var ids = new HashSet<string>(dataArray.Select(x => x.Id));

                cachedQuery = cachedQuery.Where(x => ids.Contains(x.Id));
            }

            // Project the results to make sure no tracked entities are returned.
            var cache = cachedQuery.ToDictionary(x => x.Id, x => new Pick { Id = x.Id, Version = x.Version, LastModified = x.LastModified, CreatedIn = x.CreatedIn });
            return cache;
        }

        /// <inheritdoc />
        protected override void OnUpdateEntity(Pick entity, Pick cachedEntity)
        {
            // A stored CreatedIn always wins over the incoming one. When the stored value is null,
            // the value from the server is kept. For example, stored X and incoming Y saves X.
            if (cachedEntity.CreatedIn != null)
            {
                entity.CreatedIn = cachedEntity.CreatedIn;
            }
        }
    }
}
