/*
 * Synchronizes one batch of access-control entities of type T into the database inside a single
 * DbContext. OnExecute first deletes rows whose Name matches a user or user group flagged as
 * deleted. It then removes stale rows that share an Id with a live incoming entity. Finally it
 * adds or updates the batch in two passes, deleted entities before live ones, saving after each
 * step. Counts are logged at the end, and failures are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// The new() constraint lets the command build detached T instances from query projections that
    /// carry only key, version and timestamp fields.
    /// </summary>
    internal class StoreAclEntitiesToDatabaseCommand<T> : StoreEntitiesToDatabaseCommand where T : ComplexType, IAclType, IIdentifyableType, new()
    {
        /// <summary>
        /// A factory invoked once per execution; the context it returns is disposed when OnExecute
        /// finishes.
        /// </summary>
        protected readonly Func<IDbContext> _dbContext;
        protected readonly Func<IEnumerable<T>> EntitiesProvider;
        protected readonly ILoggingContext _logContext;
        protected readonly int _customerId;
        protected readonly string _deviceId;
        /// <summary>
        /// Users and groups are read through delegates, so the context-based constructor sees the
        /// SynchronizationContext's lists as they are at execution time, not at construction.
        /// </summary>
        private readonly Func<IReadOnlyCollection<UserView>> _getUsers;
        private readonly Func<IReadOnlyCollection<UserGroupView>> _getUserGroups;

        /// <summary>
        /// Uses fixed user and group collections and CancellationToken.None, so this instance
        /// cannot be cancelled.
        /// </summary>
        public StoreAclEntitiesToDatabaseCommand(Func<IDbContext> dbContext, Func<IEnumerable<T>> entitiesProvider, IReadOnlyCollection<UserView> users, IReadOnlyCollection<UserGroupView> userGroups, ILoggingContext logContext, int customerId, string deviceId)
        {
            _dbContext = dbContext;
            _getUsers = () => users;
            _getUserGroups = () => userGroups;
            EntitiesProvider = entitiesProvider;
            _logContext = logContext;
            _customerId = customerId;
            _deviceId = deviceId;
            Token = System.Threading.CancellationToken.None;
        }

        /// <summary>
        /// Takes the user lists and the cancellation token from the synchronization context.
        /// </summary>
        public StoreAclEntitiesToDatabaseCommand(Func<IDbContext> dbContext, 
            Func<IEnumerable<T>> entitiesProvider, 
            SynchronizationContext context,
            ILoggingContext logContext, int customerId, string deviceId)
        {
            _dbContext = dbContext;
            _getUsers = () => context.Users;
            _getUserGroups = () => context.UserGroups;
            EntitiesProvider = entitiesProvider;
            _logContext = logContext;
            _customerId = customerId;
            _deviceId = deviceId;
            Token = context.CancellationTokenSource.Token;
        }

        protected override void OnExecute()
        {
            try
            {
                int added = 0;
                int updated = 0;
                int skipped = 0;
                int removed = 0;

                using (var dbContext = _dbContext())
                {
                    // With automatic change detection off, only explicit Add, Remove and the
                    // attach helpers mark entities for saving.
                    dbContext.Configuration.AutoDetectChangesEnabled = false;
                    dbContext.Configuration.ValidateOnSaveEnabled = false;
                    dbContext.Configuration.ProxyCreationEnabled = false;
                    dbContext.Configuration.LazyLoadingEnabled = false;

                    Token.ThrowIfCancellationRequested();

                    // Runs before the empty-batch check, so ACLs of deleted users and groups are
                    // removed even when the provider yields nothing.
                    RemoveAclsForDeletedEntities(dbContext);
                    // A null result from the provider is treated like an empty batch, which
                    // returns early without logging a result.
                    var dataArray = EntitiesProvider()?.ToArray() ?? new T [0];
                    if (dataArray.Length == 0)
                        return;

                    HashSet<int> ids = new HashSet<int>(dataArray.Select(x => x.InternalId));
                    // When the batch has ContainsQueryLimit or more entries, no filter is applied
                    // and the whole table is loaded into the cache.
                    var cacheQuery = dbContext.Set<T>().Select(x => new { x.InternalId, x.Version, x.LastModified });
                    if (dataArray.Length < ContainsQueryLimit)
                        cacheQuery = cacheQuery.Where(x => ids.Contains(x.InternalId));
                    // Maps InternalId to the stored Version and LastModified, which
                    // AddOrUpdateAclTypes compares against the incoming values.
                    var cache = cacheQuery.ToDictionary(x => x.InternalId, x => new T {InternalId = x.InternalId, Version = x.Version, LastModified = x.LastModified});

                    Token.ThrowIfCancellationRequested();

                    HashSet<string> entityIds = new HashSet<string>(dataArray.Select(x => x.Id));
                    var existingEntityQuery = dbContext.Set<T>().Where(x => !x.IsDeleted)
                        .Select(x => new {x.InternalId, x.Id, x.Version});
                    // The lookup is keyed by the lowercased Id, so rows whose Ids differ only in
                    // letter case fall into the same group. Large batches fetch every live row and
                    // filter by Id in memory with the set's default comparer.
                    var existingEntities = entityIds.Count < ContainsQueryLimit
                        ? existingEntityQuery.Where(x => entityIds.Contains(x.Id)).ToLookup(x => x.Id.ToLower(), x => new T { InternalId = x.InternalId, Id = x.Id, Version = x.Version})
                        : existingEntityQuery.ToArray().Where(x => entityIds.Contains(x.Id)).ToLookup(x => x.Id.ToLower(), x => new T { InternalId = x.InternalId, Id = x.Id, Version = x.Version });
                    // Example: incoming live entity Id "Press1" with InternalId 7, and database
                    // rows "press1" with InternalIds 3 and 7. Row 7 is excluded by the Where, and
                    // row 3 is deleted if 3 is not itself in the batch.
                    foreach (var entity in dataArray)
                    {
                        Token.ThrowIfCancellationRequested();
                        if (!entity.IsDeleted)
                        {
                            foreach (var existing in existingEntities[entity.Id.ToLower()].Where(x => x.InternalId != entity.InternalId))
                            {
                                // Rows that are part of the batch are kept here because the
                                // add/update passes handle them.
                                if (!ids.Contains(existing.InternalId))
                                {
                                    // removed is incremented only when the helper returns true.
                                    if (dbContext.AttachEntryDeleteChecked(existing))
                                        ++removed;
                                }
                            }
                        }
                    }
                    Token.ThrowIfCancellationRequested();
                    // Commits the removals before any entity is added or updated.
                    dbContext.SaveChanges();

                    // Both passes share the same counters and cache, and each pass ends with its
                    // own SaveChanges.
                    AddOrUpdateAclTypes(dbContext, cache, dataArray.Where(x => x.IsDeleted), ref added, ref updated, ref skipped);
                    AddOrUpdateAclTypes(dbContext, cache, dataArray.Where(x => !x.IsDeleted), ref added, ref updated, ref skipped);
                }
                // Reached only for a non-empty batch that completed without an exception.
                _logContext.LogAclEntitySynchronizationResult(_customerId, _deviceId, typeof(T).Name, added, updated, skipped, removed);
            }
            catch (DbEntityValidationException exc)
            {
                // Validation failures are logged through their formatted message.
                _logContext.LogFailureEvent(exc.GetMessage());
            }
            catch (Exception exc) when (!exc.IsOperationCanceledException())
            {
                _logContext.LogFailureEvent(exc);
            }
        }

        /// <summary>
        /// An entity whose InternalId is in the cache is updated when its Version differs or
        /// CompareDownToSeconds reports a non-zero result for LastModified; otherwise it counts as
        /// skipped. An entity missing from the cache is added as new.
        /// </summary>
        private void AddOrUpdateAclTypes(IDbContext dbContext, Dictionary<int, T> cache, IEnumerable<T> dataArray, 
            ref int added, ref int updated, ref int skipped)
        {
            foreach (var entity in dataArray)
            {
                Token.ThrowIfCancellationRequested();
                if (cache.ContainsKey(entity.InternalId))
                {
                    if (entity.Version != cache[entity.InternalId].Version ||
                        entity.LastModified.CompareDownToSeconds(cache[entity.InternalId].LastModified) != 0)
                    {
                        // Receives the stored Version alongside the incoming entity.
                        dbContext.AttachEntryCurrentValuesSetValues(entity, cache[entity.InternalId].Version);
                        ++updated;
                    }
                    else
                        ++skipped;
                }
                else
                {
                    dbContext.Set<T>().Add(entity);
                    ++added;
                }
            }
            Token.ThrowIfCancellationRequested();
            dbContext.SaveChanges();
        }

        /// <summary>
        /// Matches ACL rows to deleted users and groups by Name only, considering only rows not
        /// already flagged IsDeleted. The rows are physically removed rather than flagged.
        /// </summary>
        private void RemoveAclsForDeletedEntities(IDbContext dbContext)
        {
            var deletedUsers = _getUsers().Where(x => x.IsDeleted).Select(x => x.Name).ToArray();
            var deletedUserGroups = _getUserGroups().Where(x => x.IsDeleted).Select(x => x.Name).ToArray();
            if ((deletedUsers == null || !deletedUsers.Any()) && (deletedUserGroups == null || !deletedUserGroups.Any()))
                return;

            int deletedUsersRemoved = 0;
            if (deletedUsers != null && deletedUsers.Any())
            {
                var entities = dbContext.Set<T>().Where(x => !x.IsDeleted && deletedUsers.Contains(x.Name))
                    .ToArray();
                for (int i = 0; i < entities.Count(); ++i)
                {
                    Token.ThrowIfCancellationRequested();
                    dbContext.Set<T>().Remove(entities[i]);
                    ++deletedUsersRemoved;
                }
                if (deletedUsersRemoved > 0)
                    _logContext.LogAclEntitySynchronizationRemoved(_customerId, _deviceId, typeof(T).Name, deletedUsersRemoved, string.Join(", ", deletedUsers));
            }
            
            int deletedUserGroupsRemoved = 0;
            if (deletedUserGroups != null && deletedUserGroups.Any())
            {
                var entities = dbContext.Set<T>().Where(x => !x.IsDeleted && deletedUserGroups.Contains(x.Name))
                    .ToArray();
                for (int i = 0; i < entities.Count(); ++i)
                {
                    Token.ThrowIfCancellationRequested();
                    dbContext.Set<T>().Remove(entities[i]);
                    ++deletedUserGroupsRemoved;
                }
                if (deletedUserGroupsRemoved > 0)
                    _logContext.LogAclEntitySynchronizationRemoved(_customerId, _deviceId, typeof(T).Name, deletedUserGroupsRemoved, string.Join(", ", deletedUserGroups));
            }

            Token.ThrowIfCancellationRequested();

            // Saves only when at least one row was removed, so a run with no matches causes no
            // database write.
            if ((deletedUsersRemoved > 0) || (deletedUserGroupsRemoved > 0))
                dbContext.SaveChanges();
        }
    }
}
