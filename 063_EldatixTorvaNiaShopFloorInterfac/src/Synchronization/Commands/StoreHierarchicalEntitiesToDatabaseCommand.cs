using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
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

        protected override void OnExecute()
        {
            var entities = EntitiesProvider()?.ToList() ?? new List<T>();
            if (entities.Count == 0)
            {
                return;
            }

            try
            {
                int added = 0, updated = 0, skipped = 0;
                foreach (var level in GetLevels(entities, _parentInternalIdSelector))
                {
                    Token.ThrowIfCancellationRequested();
                    var result = Store(level);
                    added += result.Added;
                    updated += result.Updated;
                    skipped += result.Skipped;
                }

                _logContext.LogEntitySynchronizationResult(_customerId, _deviceId, typeof(T).Name, added, updated, skipped);
            }
            catch (DbEntityValidationException ex)
            {
                _logContext.LogFailureEvent(ex.GetMessage());
            }
            catch (Exception ex) when (!ex.IsOperationCanceledException())
            {
                _logContext.LogFailureEvent(ex);
            }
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
