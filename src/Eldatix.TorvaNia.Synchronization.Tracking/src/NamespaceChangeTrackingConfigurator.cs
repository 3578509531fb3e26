/*
 * Decides which entity types get synchronization change tracking by a substring match on the
 * type's namespace. A tracked change is recorded once under a null device id, and the entity is
 * named as its type name plus the last segment of its namespace.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Eldatix.TorvaNia.Synchronization.Tracking
{
    public class NamespaceChangeTrackingConfigurator : ISynchronizationEntityChangeTrackingConfigurator
    {
        protected readonly string _namespaceToTrack;

        public NamespaceChangeTrackingConfigurator(string namespaceToTrack)
        {
            _namespaceToTrack = namespaceToTrack;
        }

        public virtual IReadOnlyCollection<string> GetDeviceIds(Func<ILifetimeScope> lifetimeScopeFactory, Type entityType, ExpandoObject initialState, ExpandoObject newState)
        {
            if (!ShouldTrack(lifetimeScopeFactory, entityType))
                return Array.Empty<string>();

            // The single null entry yields one change record with an empty device part in the id
            // built by the processor, e.g. "42/:Order@Sales".
            return new string[] { null };
        }

        public virtual string GetEntityName(Type entityType)
        {
            // For type Order in namespace "A.B.Sales" this gives "Order@Sales". With no dot,
            // LastIndexOf returns -1 and the whole namespace is used.
            return entityType.Name + "@" + entityType.Namespace.Substring(entityType.Namespace.LastIndexOf('.') + 1);
        }

        public virtual bool ShouldTrack(Func<ILifetimeScope> lifetimeScopeFactory, Type entityType)
        {
            // This is a plain substring test, so "Sales" also matches a namespace such as
            // "A.SalesReports".
            return entityType.Namespace.Contains(_namespaceToTrack);
        }
    }
}
