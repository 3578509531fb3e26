using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// Stores received types that have an InternalId and change markers but are no entity (the
    /// translation entries), as the entity store does with changed rows written over.
    /// </summary>
    internal class StoreIDbIdentifyableTypeToDatabaseCommand<T> : StoreEntitiesToDatabaseCommand<T> where T : class, IDbIdentifyableType, IModifyableType
    {
        public StoreIDbIdentifyableTypeToDatabaseCommand(Func<IDbContext> dbContext, Func<IEnumerable<T>> entitiesProvider, ILoggingContext logContext, int customerId, string deviceId)
            : base(dbContext, entitiesProvider, logContext, customerId, deviceId, UpdateStrategy.Changed)
        {
        }
    }
}
