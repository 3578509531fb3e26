using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// Stores entities that point at a parent of their own type (item categories, cost allocation
    /// instances) level by level, parents before their children, each level saved before the next,
    /// so a child is only written once its parent's row exists. A parent that is not among the
    /// received entities counts as stored already.
    /// </summary>
    internal class StoreHierarchicalEntitiesToDatabaseCommand<T> : StoreEntitiesToDatabaseCommand<T> where T : ComplexType
    {
        private readonly Func<T, int?> _parentInternalIdSelector;

        public StoreHierarchicalEntitiesToDatabaseCommand(Func<IDbContext> dbContext, Func<IEnumerable<T>> entitiesProvider, Func<T, int?> parentInternalIdSelector, ILoggingContext logContext, int customerId, string deviceId)
            : base(dbContext, entitiesProvider, logContext, customerId, deviceId, UpdateStrategy.Changed)
        {
            _parentInternalIdSelector = parentInternalIdSelector;
        }

        /// <summary>
        /// Writes the entities a level at a time, each level in a save of its own, and counts them all.
        /// </summary>
        protected override (int Added, int Updated, int Skipped) Store(T[] entities)
        {
            int added = 0, updated = 0, skipped = 0;
            foreach (var level in GetLevels(entities, _parentInternalIdSelector))
            {
                Token.ThrowIfCancellationRequested();
                var result = base.Store(level);
                added += result.Added;
                updated += result.Updated;
                skipped += result.Skipped;
            }

            return (added, updated, skipped);
        }

        /// <summary>
        /// The first level holds the entities without a parent among the others, each next one the
        /// children of the levels before; entities left in a cycle come last, together.
        /// </summary>
        internal static IEnumerable<T[]> GetLevels(IList<T> entities, Func<T, int?> parentInternalIdSelector)
        {
            var allIds = new HashSet<int>(entities.Select(x => x.InternalId));
            var placedIds = new HashSet<int>();
            var rest = entities.ToList();

            while (rest.Count > 0)
            {
                var level = rest.Where(x =>
                {
                    var parentId = parentInternalIdSelector(x);
                    return !parentId.HasValue || parentId == x.InternalId || !allIds.Contains(parentId.Value) || placedIds.Contains(parentId.Value);
                }).ToArray();

                if (level.Length == 0)
                {
                    level = rest.ToArray();
                }

                foreach (var entity in level)
                {
                    placedIds.Add(entity.InternalId);
                    rest.Remove(entity);
                }

                yield return level;
            }
        }
    }
}
