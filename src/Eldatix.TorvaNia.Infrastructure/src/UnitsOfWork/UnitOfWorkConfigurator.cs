/*
 * Lets repositories defer writes on one DbContext to a single save at the end of a named unit of
 * work, and run reads untracked inside a read-only unit. Beginning a unit creates a releaser that
 * registers itself on the configurator and changes context settings; the IRepositoryDecorator
 * methods send calls to the current releaser when there is one and straight to the context
 * otherwise. Disposing a write releaser detects changes, saves once, runs queued post-save actions
 * and clears the slot. One unit of each kind may be open at a time, and the two kinds may overlap.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Infrastructure.UnitsOfWork
{
    public sealed class UnitOfWorkConfigurator : IUnitOfWorkConfigurator, IRepositoryDecorator
    {
        /// <summary>
        /// Per-instance value joined to the unit name in Id, giving for example "Import_" followed
        /// by this GUID; Id is null when no write unit is open.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();

        public UnitOfWorkConfigurator(DbContext dbContext)
        {
            DbContext = dbContext;
        }

        private DbContext DbContext { get; }

        private SingleSaveUnitOfWorkReleaser CurrentSingleSaveUnitOfWorkReleaser { get; set; }

        private ReadOnlyUnitOfWorkReleaser CurrentReadOnlyUnitOfWorkReleaser { get; set; }

        public string Id => CurrentSingleSaveUnitOfWorkReleaser == null ? null : $"{CurrentSingleSaveUnitOfWorkReleaser?.Name}_{_id}";

        /// <summary>
        /// Types in exceptions are saved and their post-save actions run at once instead of waiting
        /// for the end of the unit.
        /// </summary>
        public IClearableDisposable BeginUnitOfWork(string name, params Type[] exceptions)
        {
            if (CurrentSingleSaveUnitOfWorkReleaser != null)
                throw new InvalidOperationException("Only one unit of work can be established simultaneously.");

            // The current principal's customer id is used only in the releaser's log events.
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            return new SingleSaveUnitOfWorkReleaser(customerId, name, this, exceptions);
        }

        public IDisposable BeginReadOnlyUnitOfWork(string name)
        {
            if (CurrentReadOnlyUnitOfWorkReleaser != null)
                throw new InvalidOperationException("Only one read-only unit of work can be established simultaneously.");

            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            return new ReadOnlyUnitOfWorkReleaser(customerId, name, this);
        }

        public int? GetVersion<TEntity>(TEntity entity) where TEntity : class
        {
            // Outside a write unit the Version member is read from the entity at run time, so the
            // entity type must have one.
            return CurrentSingleSaveUnitOfWorkReleaser?.GetVersion(entity) ?? ((dynamic)entity).Version;
        }

        public bool SaveChanges<TEntity>() where TEntity : class
        {
            // Inside a write unit this returns true without saving for types not excepted; outside
            // it saves at once and reports whether any rows were written.
            return CurrentSingleSaveUnitOfWorkReleaser?.SaveChanges<TEntity>() ?? DbContext.SaveChangesWithWrappedExceptions() > 0;
        }

        public IQueryable<TEntity> Query<TEntity>() where TEntity : class
        {
            return CurrentReadOnlyUnitOfWorkReleaser?.Query<TEntity>() ?? DbContext.Set<TEntity>();
        }
        
        /// <summary>
        /// Outside a write unit there is no later save to wait for, so the action runs at once.
        /// </summary>
        public void RegisterPostSaveAction<TEntity>(Action action) where TEntity : class
        {
            if (CurrentSingleSaveUnitOfWorkReleaser != null)
            {
                CurrentSingleSaveUnitOfWorkReleaser?.RegisterPostSaveAction<TEntity>(action);
            }
            else
            {
                action?.Invoke();
            }
        }

        private sealed class SingleSaveUnitOfWorkReleaser : IClearableDisposable
        {
            private readonly int _customerId;
            private readonly UnitOfWorkConfigurator _configurator;
            private readonly IReadOnlyCollection<Type> _exceptions;
            private readonly bool _autoDetectChangesEnabled;
            private readonly Queue<Action> _actionQueue;

            public string Name { get; }

            public SingleSaveUnitOfWorkReleaser(int customerId, string name, UnitOfWorkConfigurator configurator, params Type[] exceptions)
            {
                InfrastructureEventSource.Log.SingleSaveUnitOfWorkStarted(customerId, name);
                _actionQueue = new Queue<Action>();
                _customerId = customerId;
                Name = name;
                _configurator = configurator;
                _exceptions = exceptions;
                // The caller's AutoDetectChangesEnabled is kept for Dispose and then turned off so
                // entity changes are not scanned on each context call; Dispose runs DetectChanges
                // once instead.
                _autoDetectChangesEnabled = _configurator.DbContext.Configuration.AutoDetectChangesEnabled;
                _configurator.DbContext.Configuration.AutoDetectChangesEnabled = false;
                _configurator.CurrentSingleSaveUnitOfWorkReleaser = this;
            }

            public void RegisterPostSaveAction<Tentity>(Action action) where Tentity : class
            {
                if (_exceptions?.Contains(typeof(Tentity)) ?? false)
                {
                            action?.Invoke();
                }
                else
                {
                    // Queued actions run after the final save in Dispose, in the order they were
                    // registered.
                    _actionQueue.Enqueue(action);
                }
            }

            public bool SaveChanges<TEntity>() where TEntity : class
            {
                // With exceptions holding typeof(Log), SaveChanges<Log>() writes now and returns
                // whether rows changed, while SaveChanges<Order>() returns true and waits for
                // Dispose.
                return !(_exceptions?.Contains(typeof(TEntity)) ?? false) || _configurator.DbContext.SaveChangesWithWrappedExceptions() > 0;
            }

            public int? GetVersion<TEntity>(TEntity entity) where TEntity : class
            {
                if (_exceptions?.Contains(typeof(TEntity)) ?? false)
                    return ((dynamic)entity).Version; //When excepting entity types from unit of work, the version is taken from the provided entity

                // For an entry changed in this unit the original Version loaded from the database
                // is returned, so the caller sees the version from before the deferred changes.
                var trackedEntity = _configurator.DbContext.Entry(entity);
                return trackedEntity.State == EntityState.Unchanged || trackedEntity.State == EntityState.Detached
                    ? ((dynamic)entity).Version
                    : (int?)trackedEntity.OriginalValues["Version"];
            }
            
            /// <summary>
            /// Drops queued actions and detaches every tracked entry so the save in Dispose writes
            /// nothing; the unit stays current until Dispose.
            /// </summary>
            public void Clear()
            {
                _actionQueue?.Clear();
                foreach (var entity in _configurator.DbContext.ChangeTracker.Entries())
                {
                    entity.State = EntityState.Detached;
                }
                InfrastructureEventSource.Log.SingleSaveUnitOfWorkCleared(_customerId, Name);
            }

            public void Dispose()
            {
                try
                {
                    // Needed because auto-detection was off for the whole unit, so the context has
                    // not yet seen property changes.
                    _configurator.DbContext.ChangeTracker.DetectChanges();
                    // The caller's setting is put back before the save so the save runs with it.
                    _configurator.DbContext.Configuration.AutoDetectChangesEnabled = _autoDetectChangesEnabled;
                    _configurator.DbContext.SaveChangesWithWrappedExceptions();

                    // no changes should be made to entities after this point
                    _configurator.DbContext.Configuration.AutoDetectChangesEnabled = false;

                    while (_actionQueue.Any())
                    {
                        _actionQueue.Dequeue()?.Invoke();
                    }
                }
                finally
                {
                    // Restores the caller's setting and ends the unit even when the save or an
                    // action throws, so a later unit can begin.
                    _configurator.DbContext.Configuration.AutoDetectChangesEnabled = _autoDetectChangesEnabled;
                    _configurator.CurrentSingleSaveUnitOfWorkReleaser = null;
                }

                // Logged only on success, since an exception from the save or an action leaves
                // through the finally block first.
                InfrastructureEventSource.Log.SingleSaveUnitOfWorkCompleted(_customerId, Name);
            }
        }

        /// <summary>
        /// Turns off proxy creation while open so queries return plain entity objects, and puts the
        /// caller's setting back on Dispose.
        /// </summary>
        private sealed class ReadOnlyUnitOfWorkReleaser : IDisposable
        {
            private readonly int _customerId;
            private readonly string _name;
            private readonly UnitOfWorkConfigurator _configurator;
            private readonly bool _proxyCreationEnabled;

            public ReadOnlyUnitOfWorkReleaser(int customerId, string name, UnitOfWorkConfigurator configurator)
            {
                InfrastructureEventSource.Log.ReadOnlyUnitOfWorkStarted(customerId, name);
                _customerId = customerId;
                _name = name;
                _configurator = configurator;
                _proxyCreationEnabled = _configurator.DbContext.Configuration.ProxyCreationEnabled;
                _configurator.DbContext.Configuration.ProxyCreationEnabled = false;
                _configurator.CurrentReadOnlyUnitOfWorkReleaser = this;
            }

            public IQueryable<TEntity> Query<TEntity>() where TEntity : class
            {
                // AsNoTracking keeps these reads out of the change tracker, so a later SaveChanges
                // does not write them.
                return _configurator.DbContext.Set<TEntity>().AsNoTracking();
            }

            public void Dispose()
            {
                _configurator.DbContext.Configuration.ProxyCreationEnabled = _proxyCreationEnabled;
                _configurator.CurrentReadOnlyUnitOfWorkReleaser = null;
                InfrastructureEventSource.Log.ReadOnlyUnitOfWorkCompleted(_customerId, _name);
            }
        }
    }
}
