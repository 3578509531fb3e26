/*
 * Removes daily-use rows whose source entities are flagged as deleted. For each deleted entity
 * from the provider, it looks up the TDailyUseEntity with the same Id and deletes it only when its
 * LinkedEntityVersion differs from the entity's Version. Each deletion is saved on its own, and
 * the number removed is logged when it is above zero. Validation and other failures are logged
 * instead of rethrown, while cancellation exceptions still propagate.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Domain.Model;
using static System.Linq.Expressions.Expression;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using static System.Reflection.BindingFlags;
using static Eldatix.TorvaNia.Infrastructure.Application.Extensions.ExceptionExtensions;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class DeleteDailyUseEntitiesFromDatabaseCommand<TEntity, TDailyUseEntity> : StoreEntitiesToDatabaseCommand
      where TEntity : Entity
      where TDailyUseEntity : DailyUseEntity
    {
        private readonly Func<IDbContext> _contextFactory;
        private readonly Func<IEnumerable<TEntity>> _entititesProvider;
        private readonly ILoggingContext _logContext;
        private readonly int _customerId;
        private readonly string _deviceId;
        public DeleteDailyUseEntitiesFromDatabaseCommand(Func<IDbContext> contextFactory, Func<IEnumerable<TEntity>> entititesProvider, ILoggingContext logContext, int customerId, string deviceId)
        {
            _contextFactory = contextFactory;
            _entititesProvider = entititesProvider;
            _logContext = logContext;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        protected override void OnExecute()
        {
            var counter = 0;
            // A null result from the provider is treated as an empty set, so nothing is deleted
            // and nothing is logged.
            var entities = _entititesProvider.Invoke()?.ToArray() ?? new TEntity[0];
            try
            {
                using (var context = _contextFactory())
                {
                    foreach (var entity in entities.Where(x => x.IsDeleted))
                    {
                        // Checked once per entity, so a cancellation stops between saves and
                        // deletions already saved stay committed.
                        Token.ThrowIfCancellationRequested();
                        var dailyUseEntity =  context.Set<TDailyUseEntity>().FirstOrDefault(e => e.Id == entity.Id);
                        if (dailyUseEntity != null)
                        {
                            var entityVersion = entity.Version;
                            var dailyUseEntityVersion = dailyUseEntity.LinkedEntityVersion;
                            // With Version 5 and LinkedEntityVersion 5 the daily-use row is kept.
                            // With LinkedEntityVersion 4 it is deleted and counted.
                            if (dailyUseEntityVersion != entityVersion)
                            {
                                context.EntryDeleted(dailyUseEntity);
                                context.SaveChanges();
                                counter++;
                            }
                        }
                    }
                }
                // Nothing is logged when no row was removed.
                if (counter > 0)
                    _logContext.LogDailyUseEntitiesRemoved(_customerId, _deviceId, typeof(TDailyUseEntity).Name, typeof(TEntity).Name, counter);
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // Validation failures are logged through the message from GetMessage and are not
                // rethrown.
                _logContext.LogFailureEvent(ex.GetMessage());
            }
            catch (System.Exception ex) when (!(ex.IsOperationCanceledException()))
            {
                // The filter above lets cancellation exceptions escape, so only other failures
                // reach this log.
                _logContext.LogFailureEvent(ex);
            }
        }
    }
}
