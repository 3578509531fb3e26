/*
 * Removes daily-use rows related to source entities that are flagged as deleted. For each deleted
 * entity, _relationIdProvider turns the entity Id into a query predicate, and the first matching
 * TDailyUseEntity is deleted and saved at once. Unlike a match by Id, no version comparison is
 * made here. A removal count is logged when above zero, failures are logged rather than rethrown,
 * and cancellation still propagates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using static System.Reflection.BindingFlags;
using static Eldatix.TorvaNia.Infrastructure.Application.Extensions.ExceptionExtensions;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class DeleteRelatedDailyUseEntititesFromDatabaseCommand<TEntity, TDailyUseEntity> : StoreEntitiesToDatabaseCommand
        where TEntity : Entity
        where TDailyUseEntity : DailyUseEntity
    {
        private readonly Func<IDbContext> _contextFactory;
        private readonly Func<IEnumerable<TEntity>> _entitiesProvider;
        private readonly Func<string, Expression<Func<TDailyUseEntity, bool>>> _relationIdProvider;
        private readonly ILoggingContext _logContext;
        private readonly int _customerId;
        private readonly string _deviceId;

        public DeleteRelatedDailyUseEntititesFromDatabaseCommand(Func<IDbContext> contextFactory, Func<IEnumerable<TEntity>> entititesProvider,
            Func<string, Expression<Func<TDailyUseEntity, bool>>> relationIdProvider, ILoggingContext logContext, int customerId, string deviceId)
        {
            _contextFactory = contextFactory;
            _entitiesProvider = entititesProvider;
            _relationIdProvider = relationIdProvider;
            _logContext = logContext;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        protected override void OnExecute()
        {
            var counter = 0;
            // A null provider result becomes an empty array, so the loop simply does not run.
            var entities = _entitiesProvider.Invoke()?.ToArray() ?? new TEntity[0];
            try
            {
                using (var context = _contextFactory())
                {
                    foreach (var entity in entities.Where(x => x.IsDeleted))
                    {
                        // Cancellation is checked before each lookup, and rows deleted earlier
                        // have already been saved.
                        Token.ThrowIfCancellationRequested();
                        var relationIdExpression = _relationIdProvider(entity.Id);
                        // Only the first matching row is removed per entity. Any further rows
                        // matching the same predicate stay in place.
                        var dailyUseEntity = context.Set<TDailyUseEntity>().FirstOrDefault(relationIdExpression);
                        if (dailyUseEntity != null)
                        {
                            context.EntryDeleted(dailyUseEntity);
                            context.SaveChanges();
                            counter++;
                        }
                    }
                }
                // Entity type names go into the log along with the count, and nothing is logged
                // when the count is zero.
                if (counter > 0)
                    _logContext.LogDailyUseEntitiesRemoved(_customerId, _deviceId, typeof(TDailyUseEntity).Name, typeof(TEntity).Name, counter);
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                _logContext.LogFailureEvent(ex.GetMessage());
            }
            catch (System.Exception ex) when (!(ex.IsOperationCanceledException()))
            {
                // Cancellation exceptions are excluded by the filter above and propagate to the
                // caller.
                _logContext.LogFailureEvent(ex);
            }
        }
    }
}
