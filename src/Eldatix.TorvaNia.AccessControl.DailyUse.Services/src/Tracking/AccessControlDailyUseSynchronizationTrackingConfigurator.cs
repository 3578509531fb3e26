/*
 * Marks changes to user and user key entities for synchronization and picks the device they belong
 * to. Other entity types get no device ids. A "DeviceId" found in the logical call context is used
 * first; otherwise the id given to the constructor is used.
 */
using Autofac;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Synchronization.Tracking;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.Remoting.Messaging;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services.Tracking
{
    public sealed class AccessControlDailyUseSynchronizationTrackingConfigurator : ISynchronizationEntityChangeTrackingConfigurator
    {
        public readonly string _deviceId;
        public AccessControlDailyUseSynchronizationTrackingConfigurator(string deviceId)
        {
            _deviceId = deviceId;
        }

        public bool ShouldTrack(Func<ILifetimeScope> lifetimeScopeFactory, Type entityType)
        {
            // Subclasses of UserView or UserKey are tracked as well, since IsAssignableFrom
            // accepts derived types.
            return typeof(UserView).IsAssignableFrom(entityType) || typeof(UserKey).IsAssignableFrom(entityType);
        }

        public IReadOnlyCollection<string> GetDeviceIds(Func<ILifetimeScope> lifetimeScopeFactory, Type entityType, ExpandoObject initialState, ExpandoObject newState)
        {
            if (!ShouldTrack(lifetimeScopeFactory, entityType))
            {
                return Array.Empty<string>();
            }

            // The logical call context carries the value along the current execution flow, so a
            // device id set for the request takes precedence over the configured one. An empty
            // string counts as not set.
            var deviceId = CallContext.LogicalGetData("DeviceId") as string;
            if (!string.IsNullOrEmpty(deviceId))
            {
                //A DeviceId is set in the current context.
                return new[] {deviceId};
            }

            return new[] {_deviceId};
        }

        public string GetEntityName(Type entityType)
        {
            return entityType.Name;
        }
    }
}
