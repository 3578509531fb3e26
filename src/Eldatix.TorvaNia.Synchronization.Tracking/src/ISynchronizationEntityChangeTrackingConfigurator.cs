using Autofac;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Eldatix.TorvaNia.Synchronization.Tracking
{
    /// <summary>
    /// Decides which entity changes are recorded for device synchronization, and for which devices.
    /// </summary>
    public interface ISynchronizationEntityChangeTrackingConfigurator
    {
        IReadOnlyCollection<string> GetDeviceIds(Func<ILifetimeScope> lifetimeScopeFactory, Type entityType, ExpandoObject initialState, ExpandoObject newState);

        string GetEntityName(Type entityType);

        bool ShouldTrack(Func<ILifetimeScope> lifetimeScopeFactory, Type entityType);
    }
}
