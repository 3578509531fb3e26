/*
 * Publishes entity change records to subscribers of the static EntityChanged event and holds a
 * contract resolver and deep copier for change tracking. The short overload of TrackEntityChange
 * fills in the current thread principal's user name and the current UTC time, then calls the full
 * overload.
 */
using System;
using System.Dynamic;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Infrastructure.Tracking
{
    public static class ChangeTracking
    {
        /// <summary>
        /// The same resolver instance is passed to the default deep copier below, so both share it.
        /// </summary>
        internal static readonly SimpleEntityContractResolver ChangeTrackingContractResolver = new SimpleEntityContractResolver();
        /// <summary>
        /// The default ObjectDeepCopier for using change tracking
        /// </summary>
        public static readonly ObjectDeepCopier ChangeTrackingDefaultObjectDeepCopier = new ObjectDeepCopier(ChangeTrackingContractResolver);

        public static event Func<object, EntityChangedEventArgs, Task> EntityChanged;

        public static void TrackEntityChange(object sender, string method, Type entityType, string entityId, ExpandoObject initialState, ExpandoObject newState, string correlationId = null)
        {
            TrackEntityChange(sender, method, entityType, entityId, Thread.CurrentPrincipal.GetUserName(), DateTimeOffset.UtcNow, initialState, newState, correlationId);
        }

        public static void TrackEntityChange(object sender, string method, Type entityType, string entityId, string userName, DateTimeOffset timeStamp, ExpandoObject initialState, ExpandoObject newState, string correlationId = null)
        {
            // With no subscribers nothing happens; otherwise handlers are invoked in subscription
            // order, and the Tasks they return are neither awaited nor observed here, so async
            // handlers continue after this returns.
            EntityChanged?.Invoke(sender, new EntityChangedEventArgs(method, entityType, entityId, userName, timeStamp, initialState, newState, correlationId));
        }
    }
}
