/*
 * Triggers reloads from a background task. ShouldReload asks the tasks service, through a fresh
 * Autofac lifetime scope, when the RecalculateAccessControl task last completed. It reports a
 * reload only when that time is newer than the one last seen, and it queries at most once per ten
 * seconds. A reader-writer lock guards both timestamps. BuildChildToParentMap helps subclasses
 * turn parent-to-linked id pairs into a lookup.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Autofac;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Application.Security
{
    public abstract class ContainerAccessControlProvider : AccessControlProvider
    {
        private static readonly string RecalculateAccessControlString = RunnableTasks.RecalculateAccessControl.ToString();
        protected readonly IContainer Container;
        /// <summary>
        /// Both timestamps start at MinValue, so the first call queries the service and any
        /// completed task time counts as new.
        /// </summary>
        private DateTimeOffset _lastCheck;
        private DateTimeOffset _lastRecalculation;
        private readonly ReaderWriterLockSlim _shouldReloadLocker;

        protected ContainerAccessControlProvider(IContainer container, bool permissionsOnly) : base(permissionsOnly, AccessRight.AllTeams)
        {
            Container = container;
            _lastCheck = DateTimeOffset.MinValue;
            _lastRecalculation = DateTimeOffset.MinValue;
            _shouldReloadLocker = new ReaderWriterLockSlim();
        }

        protected override bool ShouldReload()
        {
            // Only one thread can hold the upgradeable lock at a time, so concurrent callers wait
            // here rather than querying the service together.
            _shouldReloadLocker.EnterUpgradeableReadLock();
            try
            {
                var utc = DateTimeOffset.UtcNow;
                if (_lastCheck.AddSeconds(10) > utc)
                {
                    return false;
                }

                using (var scope = Container.BeginLifetimeScope())
                {
                    var tasksService = scope.Resolve<ITasksService>();
                    var taskTime = tasksService.GetLastCompleted(RecalculateAccessControlString);
                    _shouldReloadLocker.EnterWriteLock();
                    try
                    {
                        // A null task time compares as false, so a task that has never completed
                        // never triggers a reload.
                        var recalculate = taskTime > _lastRecalculation;
                        if (recalculate)
                        {
                            _lastRecalculation = taskTime.Value;
                        }

                        // Recorded whether or not a reload is due, which starts the next
                        // ten-second window.
                        _lastCheck = utc;

                        return recalculate;
                    }
                    finally
                    {
                        _shouldReloadLocker.ExitWriteLock();
                    }
                }
            }
            finally
            {
                _shouldReloadLocker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Maps each linked id to its one parent. For example, (P1,C1),(P1,C1) gives {C1: P1},
        /// while (P1,C1),(P2,C1) is logged and throws.
        /// </summary>
        protected internal static Dictionary<string, string> BuildChildToParentMap(ParentToLinkedPair[] linkedEntityPairs)
        {
            var childToParentMap = new Dictionary<string, string>(linkedEntityPairs.Length);
            foreach (var pair in linkedEntityPairs)
            {
                if (childToParentMap.TryGetValue(pair.LinkedId, out var thisPair))
                {
                    if (thisPair != pair.ParentId)
                    {
                        TorvaNiaEventSource.Log.AclDataInconsistency(Thread.CurrentPrincipal.GetCustomerId(), pair.LinkedId, thisPair, pair.ParentId);
                        throw new InvalidOperationException($"Multiple records of same ID in the acl table: {pair.LinkedId} for {thisPair}@{pair.ParentId}");
                    }
                }
                else
                {
                    childToParentMap[pair.LinkedId] = pair.ParentId;
                }
            }

            return childToParentMap;
        }

        protected internal class ParentToLinkedPair
        {
            public string ParentId { get; set; }
            public string LinkedId { get; set; }
        }
    }
}
