/*
 * Brings daily use entities back in line with the versions of the entities they link to. OnExecute
 * loads the daily use entities matching the predicate and looks up each one's linked entity by the
 * Id that searchIdProvider returns. When the version differs, or the entity is change-sensitive
 * with PendingSynchronization set, it copies the version, clears the flag and saves. Each updated
 * entity is saved on its own, so earlier ones stay saved if a later step fails. Failures are
 * logged and swallowed, while cancellation propagates.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal partial class UpdateModifiedDailyUseEntitiesInDatabaseCommand<TEntity, TDailyUseEntity> : StoreEntitiesToDatabaseCommand
        where TEntity : Entity
        where TDailyUseEntity : DailyUseEntity
    {
        private readonly int _customerId;

        private readonly string _deviceId;

        private readonly Func<IDbContext> _contextFactory;

        /// <summary>
        /// Evaluated by the database to select which daily use entities to check.
        /// </summary>
        private readonly Expression<Func<TDailyUseEntity, bool>> _dailyUseEntityPredicate;

        /// <summary>
        /// Maps a daily use entity to the Id of its linked entity for the per-entity lookup.
        /// </summary>
        private readonly Func<TDailyUseEntity, string> _searchIdProvider;

        private readonly ILoggingContext _logContext;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Disposed by the caller.")]
        public UpdateModifiedDailyUseEntitiesInDatabaseCommand(int customerId,
                                                               string deviceId,
                                                               Func<IDbContext> contextFactory,
                                                               DateTimeOffset uploadDomainNow,
                                                               ILoggingContext logContext)
            : this(customerId, deviceId, contextFactory, x => x.Id, uploadDomainNow, logContext)
        {
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Disposed by the caller.")]
        public UpdateModifiedDailyUseEntitiesInDatabaseCommand(int customerId,
                                                               string deviceId,
                                                               Func<IDbContext> contextFactory,
                                                               Expression<Func<TDailyUseEntity, bool>> dailyUseEntityPredicate,
                                                               Func<TDailyUseEntity, string> searchIdProvider,
                                                               ILoggingContext logContext)
        {
            _customerId = customerId;
            _deviceId = deviceId;
            _contextFactory = contextFactory;
            _dailyUseEntityPredicate = dailyUseEntityPredicate;
            _searchIdProvider = searchIdProvider;
            _logContext = logContext;
        }

        protected override void OnExecute()
        {
            try
            {
                using (var context = _contextFactory())
                {
                    //// Navigating to linked daily use entities
                    var dailyUseEntities = context.Set<TDailyUseEntity>().Where(_dailyUseEntityPredicate).ToArray();

                    // ToArray above has already run the query, so the loop works on a fixed list
                    // while SaveChanges is called inside it.
                    foreach (var dailyUseEntity in dailyUseEntities)
                    {
                        Token.ThrowIfCancellationRequested();

                        var linkedVersion = dailyUseEntity.LinkedEntityVersion;
                        // True only for change-sensitive entities with the flag set; plain daily
                        // use entities never force an update.
                        var synchronizationRequired = (dailyUseEntity as DailyUseChangeSensitiveEntity)?.PendingSynchronization == true;

                        var searchId = _searchIdProvider(dailyUseEntity);
                        // One query per daily use entity. If no linked entity has that Id, the
                        // daily use entity is left unchanged and nothing is logged.
                        var apEntity = context.Set<TEntity>().FirstOrDefault(x => x.Id == searchId);

                        //// Checking the version
                        if (apEntity != null && (apEntity.Version != linkedVersion || synchronizationRequired))
                        {
                            // Example: linked version 3, linked entity at version 5, flag false:
                            // the version becomes 5, the entity is saved and the relinked message
                            // is logged.
                            dailyUseEntity.LinkedEntityVersion = apEntity.Version;

                            ////Clearing PendingSynchronization flag after AP entity was updated (there other implementations)
                            var changeSensitiveDailyUseEntity = dailyUseEntity as DailyUseChangeSensitiveEntity;

                            if (changeSensitiveDailyUseEntity != null)
                            {
                                changeSensitiveDailyUseEntity.PendingSynchronization = false;
                            }

                            // Saved per entity rather than once after the loop.
                            context.SaveChanges();

                            // Only one message is written: when the flag was set, the relink
                            // message is not logged even if the version also changed.
                            if (synchronizationRequired)
                            {
                                _logContext.LogInfo($"{_customerId}/{_deviceId}: PendingSynchronization flag cleared for daily use entity '{dailyUseEntity}'.");
                            }
                            else if (linkedVersion != apEntity.Version)
                            {
                                _logContext.LogInfo($"{_customerId}/{_deviceId}: Daily use entity '{dailyUseEntity}' relinked to AP entity version '{apEntity.Version}'.");
                            }
                        }
                    }
                }
            }
            catch (DbEntityValidationException dbEntityValidationException)
            {
                // A failure ends the loop, and entities saved before it keep their changes.
                _logContext.LogFailureEvent(dbEntityValidationException.GetMessage());
            }
            catch (Exception exception) when (!exception.IsOperationCanceledException())
            {
                //// Don't log cancellations
                _logContext.LogFailureEvent(exception);
            }
        }
    }
}
