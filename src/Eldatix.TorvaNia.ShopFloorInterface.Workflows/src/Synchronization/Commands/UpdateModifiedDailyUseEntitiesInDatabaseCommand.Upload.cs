using System;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal partial class UpdateModifiedDailyUseEntitiesInDatabaseCommand<TEntity, TDailyUseEntity>
    {
        /// <summary>
        /// Checks the daily use entities changed after the domain upload began, each against the
        /// entity whose Id the searchIdProvider returns.
        /// </summary>
        public UpdateModifiedDailyUseEntitiesInDatabaseCommand(int customerId,
                                                               string deviceId,
                                                               Func<IDbContext> contextFactory,
                                                               Func<TDailyUseEntity, string> searchIdProvider,
                                                               DateTimeOffset uploadDomainNow,
                                                               ILoggingContext logContext)
            : this(customerId, deviceId, contextFactory, x => x.LastModified > uploadDomainNow, searchIdProvider, logContext)
        {
        }
    }
}
