using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// A <see cref="StoreEntitiesToDatabaseCommand"/> for storing <see cref="ISoftDeleteEntity"/> entities.
    /// </summary>
    internal class StoreStorageDevicesToDatabaseCommand : StoreEntitiesToDatabaseCommand
    {
        #region --- members ---

        /// <summary>
        /// The <see cref="IDbContext"/>.
        /// </summary>
        protected readonly Func<IDbContext> _dbContext;

        /// <summary>
        /// The entities to save/update against.
        /// </summary>
        protected readonly Func<IEnumerable<StorageDevice>> EntitiesProvider;

        /// <summary>
        /// The method to invoke when if the synchronization caused to the device structure to change.
        /// </summary>
        protected readonly Action _deviceStructureChanged;

        /// <summary>
        /// The <see cref="ILoggingContext"/>.
        /// </summary>
        protected readonly ILoggingContext _logContext;

        /// <summary>
        /// The customer id.
        /// </summary>
        protected readonly int _customerId;

        /// <summary>
        /// The device id.
        /// </summary>
        protected readonly string _deviceId;

        #endregion

        /// <summary>
        /// Constructs a new instance of the <see cref="StoreStorageDevicesToDatabaseCommand"/> class.
        /// </summary>
        /// <param name="dbContext">The <see cref="IDbContext"/>.</param>
        /// <param name="entitiesProvider">The entities to save/update against.</param>
        /// <param name="deviceStructureChanged">If the synchronization caused to the device structure to change.</param>
        /// <param name="logContext">The <see cref="ILoggingContext"/>.</param>
        /// <param name="customerId">The id of the customer the logon'ed user is associated with.</param>
        /// <param name="deviceId">The id of the device the logon'ed user is associated with.</param>
        public StoreStorageDevicesToDatabaseCommand(
            Func<IDbContext> dbContext,
            Func<IEnumerable<StorageDevice>> entitiesProvider,
            Action deviceStructureChanged,
            ILoggingContext logContext,
            int customerId,
            string deviceId
        )
        {
            _dbContext = dbContext;
            EntitiesProvider = entitiesProvider;
            _deviceStructureChanged = deviceStructureChanged;
            _logContext = logContext;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        /// <inheritdoc />
        protected override void OnExecute()
        {
            var data = EntitiesProvider.Invoke();

            // A null result from the provider is treated like an empty batch.
            var dataArray = data?.ToArray() ?? new StorageDevice[0];

            if (dataArray.Length == 0)
            {
                // An empty batch logs nothing and never raises the device structure signal.
                return;
            }

            var entityName = typeof(StorageDevice).Name;

            try
            {
                var deviceStructureChanged = false;

                var added = 0;
                var skipped = 0;
                var updated = 0;

                using (var dbContext = _dbContext.Invoke())
                {
                    // Entities are added or attached explicitly and never loaded, so tracking,
                    // proxies and lazy loading are switched off for this bulk write.
                    dbContext.Configuration.AutoDetectChangesEnabled = false;
                    dbContext.Configuration.ValidateOnSaveEnabled = false;
                    dbContext.Configuration.ProxyCreationEnabled = false;
                    dbContext.Configuration.LazyLoadingEnabled = false;

                    Token.ThrowIfCancellationRequested();

                    var dbEntities = dbContext.Set<StorageDevice>();

                    var cachedQuery = dbEntities.Select(x => new { x.InternalId, x.Version, x.LastModified }).AsQueryable();

                    // Below ContainsQueryLimit only the incoming InternalIds are queried;
                    // otherwise the whole set is read.
                    if (dataArray.Length < ContainsQueryLimit)
                    {
                        var ids = new HashSet<int>(dataArray.Select(x => x.InternalId));

                        cachedQuery = cachedQuery.Where(x => ids.Contains(x.InternalId));
                    }

                    // Project the results to make sure no tracked entities are returned.
                    var cache = cachedQuery.ToDictionary(x => x.InternalId, x => new StorageDevice { InternalId = x.InternalId, Version = x.Version, LastModified = x.LastModified });
                    // Deleted devices go first, in a pass with its own SaveChanges call, so they
                    // are committed even if the second pass fails.
                    AddOrUpdateEntities(dbContext, cache, dataArray.Where(x => x.IsDeleted), ref added, ref updated, ref skipped);
                    // The counters add up across both passes, so this must be read before the
                    // second pass. Updates to devices that are not deleted never set the flag.
                    deviceStructureChanged = updated > 0;
                    AddOrUpdateEntities(dbContext, cache, dataArray.Where(x => !x.IsDeleted), ref added, ref updated, ref skipped);
                    if (!deviceStructureChanged)
                    {
                        // The added count covers both passes, so a new device that arrives already
                        // deleted also counts as a structure change.
                        deviceStructureChanged = added > 0;
                    }
                }

                // The result is logged, and the signal raised, only after both passes saved
                // without error.
                _logContext.LogEntitySynchronizationResult(_customerId, _deviceId, entityName, added, updated, skipped);
                if (deviceStructureChanged)
                {
                    _deviceStructureChanged.Invoke();
                }
            }
            catch (DbEntityValidationException ex)
            {
                _logContext.LogFailureEvent(ex.GetMessage());
            }
            catch (Exception ex) when (!ex.IsOperationCanceledException())
            {
                // Cancellation is rethrown; any other failure is logged and swallowed. If the
                // second pass fails, the deletions already saved stay, and no signal is raised.
                _logContext.LogFailureEvent(ex);
            }
        }

        /// <summary>
        /// Adds devices missing from the cache, attaches changed ones, counts the rest as skipped,
        /// then saves once for this call.
        /// </summary>
        private void AddOrUpdateEntities(
            IDbContext dbContext, Dictionary<int, StorageDevice> cache,
            IEnumerable<StorageDevice> dataArray,
            ref int added, ref int updated, ref int skipped
        )
        {
            foreach (var entity in dataArray)
            {
                // Cancelling mid-pass skips this pass's SaveChanges, so its pending changes are
                // dropped when the context is disposed.
                Token.ThrowIfCancellationRequested();

                if (!cache.ContainsKey(entity.InternalId))
                {
                    dbContext.Set<StorageDevice>().Add(entity);
                    ++added;
                    continue;
                }

                // A device counts as changed when its Version differs from the stored one, or when
                // CompareDownToSeconds finds its LastModified different.
                if (entity.Version != cache[entity.InternalId].Version || entity.LastModified.CompareDownToSeconds(cache[entity.InternalId].LastModified) != 0)
                {
                    // The stored Version is handed over along with the incoming entity.
                    dbContext.AttachEntryCurrentValuesSetValues(entity, cache[entity.InternalId].Version);
                    ++updated;
                }
                else
                {
                    ++skipped;
                }
            }

            dbContext.SaveChanges();
        }
    }
}
