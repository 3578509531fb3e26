using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// When a received entity that the local database already holds is written over the stored row.
    /// </summary>
    internal enum UpdateStrategy
    {
        /// <summary>
        /// When its Version differs, or its LastModified differs to the second.
        /// </summary>
        Changed,

        /// <summary>
        /// Only when its LastModified is later, to the second, than the stored one.
        /// </summary>
        Newer
    }

    /// <summary>
    /// Base of the commands that write received entities into the terminal's local database.
    /// </summary>
    internal abstract class StoreEntitiesToDatabaseCommand : SuccessorHandlerCommand
    {
        /// <summary>
        /// Below this many received entities, only their own rows are read from the database to
        /// compare with; from this many on, the whole table is read.
        /// </summary>
        protected const int ContainsQueryLimit = 100;

        protected static bool IsToUpdate(UpdateStrategy updateStrategy, IModifyableType received, int? storedVersion, DateTimeOffset? storedLastModified)
        {
            switch (updateStrategy)
            {
                case UpdateStrategy.Newer:
                    return received.LastModified.CompareDownToSeconds(storedLastModified) > 0;
                default:
                    return received.Version != storedVersion || received.LastModified.CompareDownToSeconds(storedLastModified) != 0;
            }
        }
    }

    /// <summary>
    /// Writes the received entities of type T into the local database, matched by InternalId:
    /// an entity not stored yet is added, a stored one is written over when the update strategy
    /// says so, any other is skipped. All are saved at once; the counts are logged, and a failure
    /// is logged instead of thrown (a cancellation goes on to the caller).
    /// </summary>
    internal class StoreEntitiesToDatabaseCommand<T> : StoreEntitiesToDatabaseCommand where T : class, IDbIdentifyableType, IModifyableType
    {
        protected readonly Func<IDbContext> _dbContext;
        protected readonly Func<IEnumerable<T>> EntitiesProvider;
        protected readonly ILoggingContext _logContext;
        protected readonly int _customerId;
        protected readonly string _deviceId;
        private readonly UpdateStrategy _updateStrategy;

        public StoreEntitiesToDatabaseCommand(Func<IDbContext> dbContext, Func<IEnumerable<T>> entitiesProvider, ILoggingContext logContext, int customerId, string deviceId, UpdateStrategy updateStrategy)
        {
            _dbContext = dbContext;
            EntitiesProvider = entitiesProvider;
            _logContext = logContext;
            _customerId = customerId;
            _deviceId = deviceId;
            _updateStrategy = updateStrategy;
        }

        protected override void OnExecute()
        {
            var entities = EntitiesProvider()?.ToArray() ?? new T[0];
            if (entities.Length == 0)
            {
                return;
            }

            try
            {
                var (added, updated, skipped) = Store(entities);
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
        /// Writes the entities in one save and counts them.
        /// </summary>
        protected virtual (int Added, int Updated, int Skipped) Store(T[] entities)
        {
            int added = 0, updated = 0, skipped = 0;

            using (var dbContext = _dbContext())
            {
                dbContext.Configuration.AutoDetectChangesEnabled = false;
                dbContext.Configuration.ValidateOnSaveEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;
                dbContext.Configuration.LazyLoadingEnabled = false;

                Token.ThrowIfCancellationRequested();

                var query = dbContext.Set<T>().Select(x => new { x.InternalId, x.Version, x.LastModified });
                if (entities.Length < ContainsQueryLimit)
                {
                    var ids = new HashSet<int>(entities.Select(x => x.InternalId));
                    query = query.Where(x => ids.Contains(x.InternalId));
                }

                var cache = query.ToList().ToDictionary(x => x.InternalId);

                foreach (var entity in entities)
                {
                    Token.ThrowIfCancellationRequested();

                    if (!cache.TryGetValue(entity.InternalId, out var stored))
                    {
                        dbContext.Set<T>().Add(entity);
                        added++;
                    }
                    else if (IsToUpdate(_updateStrategy, entity, stored.Version, stored.LastModified))
                    {
                        dbContext.AttachEntryCurrentValuesSetValues(entity, stored.Version);
                        updated++;
                    }
                    else
                    {
                        skipped++;
                    }
                }

                dbContext.SaveChanges();
            }

            return (added, updated, skipped);
        }
    }
}
