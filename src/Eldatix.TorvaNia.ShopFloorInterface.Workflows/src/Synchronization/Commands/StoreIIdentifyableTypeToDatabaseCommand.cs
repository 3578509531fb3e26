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
    /// Stores received entities matched by their Id against the stored change markers that
    /// GetCache reads: deleted ones first, an entity missing from the cache is added, a changed one
    /// (Version, or LastModified to the second) is handed to OnUpdateEntity and written over, the
    /// rest are skipped. One save; the counts are logged, and a failure is logged instead of thrown
    /// (a cancellation goes on to the caller).
    /// </summary>
    internal abstract class StoreIIdentifyableTypeToDatabaseCommand<T> : StoreEntitiesToDatabaseCommand where T : class, IIdentifyableType, IModifyableType, ISoftDeleteEntity, new()
    {
        protected readonly Func<IDbContext> _dbContext;
        protected readonly Func<IEnumerable<T>> EntitiesProvider;
        protected readonly ILoggingContext _logContext;
        protected readonly int _customerId;
        protected readonly string _deviceId;

        protected StoreIIdentifyableTypeToDatabaseCommand(Func<IDbContext> dbContext, Func<IEnumerable<T>> entitiesProvider, ILoggingContext logContext, int customerId, string deviceId)
        {
            _dbContext = dbContext;
            EntitiesProvider = entitiesProvider;
            _logContext = logContext;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        /// <summary>
        /// The stored entities (Id and change markers only, not tracked) by Id.
        /// </summary>
        protected abstract Dictionary<string, T> GetCache(IDbContext dbContext, T[] dataArray);

        /// <summary>
        /// Called before a received entity is written over its stored version.
        /// </summary>
        protected abstract void OnUpdateEntity(T entity, T cachedEntity);

        protected override void OnExecute()
        {
            var entities = EntitiesProvider()?.OrderByDescending(x => x.IsDeleted).ToArray() ?? new T[0];
            if (entities.Length == 0)
            {
                return;
            }

            try
            {
                int added = 0, updated = 0, skipped = 0;

                using (var dbContext = _dbContext())
                {
                    dbContext.Configuration.AutoDetectChangesEnabled = false;
                    dbContext.Configuration.ValidateOnSaveEnabled = false;
                    dbContext.Configuration.ProxyCreationEnabled = false;
                    dbContext.Configuration.LazyLoadingEnabled = false;

                    Token.ThrowIfCancellationRequested();
                    var cache = GetCache(dbContext, entities);

                    foreach (var entity in entities)
                    {
                        Token.ThrowIfCancellationRequested();

                        if (!cache.TryGetValue(entity.Id, out var cachedEntity))
                        {
                            dbContext.Set<T>().Add(entity);
                            added++;
                        }
                        else if (IsToUpdate(UpdateStrategy.Changed, entity, cachedEntity.Version, cachedEntity.LastModified))
                        {
                            OnUpdateEntity(entity, cachedEntity);
                            dbContext.AttachEntryCurrentValuesSetValues(entity, cachedEntity.Version);
                            updated++;
                        }
                        else
                        {
                            skipped++;
                        }
                    }

                    dbContext.SaveChanges();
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
    }
}
