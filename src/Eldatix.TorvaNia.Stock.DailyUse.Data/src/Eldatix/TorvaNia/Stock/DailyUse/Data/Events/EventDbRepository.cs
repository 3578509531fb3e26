/*
 * Keeps device events of one type in a shared DbEvent table, keyed by the event type's short name
 * and holding the event as UTF-8 JSON in Data. Reads filter on that name and turn rows back into
 * events with ToEvent. Add, Update and Delete each save at once and go through TrackChange, which
 * reports before and after snapshots to ChangeTracking only when the write succeeds. The range
 * methods save marked rows in one batch without tracking. Every save goes through SaveChanges,
 * which rewraps Entity Framework errors.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using static Eldatix.TorvaNia.Infrastructure.Tracking.ChangeTracking;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Extensions;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    public abstract class EventDbRepository<TEvent> : IEventDbRepository<TEvent> where TEvent : DeviceEvent
    {
        /// <summary>
        /// One context is used by every method, so entities and configuration changes made by one
        /// call are seen by later calls.
        /// </summary>
        private readonly DbContext _dbContext;

        protected EventDbRepository(DbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Only the Type filter runs in the database; after AsEnumerable, deserialization runs in
        /// memory, so further operators on the result, as in DeleteAll, also run in memory on
        /// untracked copies.
        /// </summary>
        public IQueryable<TEvent> Get()
        {
            var eventType = typeof(TEvent).Name;
            return _dbContext
                .Set<DbEvent>()
                .Where(x => x.Type == eventType)
                .AsNoTracking()
                .AsEnumerable()
                .Select(x => x.ToEvent<TEvent>())
                .AsQueryable();
        }

        /// <summary>
        /// Unlike Get, this stays a tracked database query, so Update and Delete get attached
        /// entities whose original values TrackChange can read.
        /// </summary>
        public IQueryable<DbEvent> GetDbEvents()
        {
            var eventType = typeof(TEvent).Name;
            return _dbContext.Set<DbEvent>()
                .Where(x => x.Type == eventType);
        }

        public TEvent Get(string id)
        {
            var eventType = typeof(TEvent).Name;
            // Returns null when no row of this type has the id, since FirstOrDefault yields null
            // and the null-conditional call skips ToEvent.
            var dbEvent = _dbContext.Set<DbEvent>().FirstOrDefault(e => e.Id == id && e.Type == eventType);
            return dbEvent?.ToEvent<TEvent>();
        }

        public void Add(TEvent @event)
        {
            var dbEvent = Map(@event);
            // CreatedOn is set only here, not in Map, so Update keeps a row's first creation time.
            dbEvent.CreatedOn = DateTimeOffset.UtcNow;

            // A new row has no prior values, so no initial snapshot is taken.
            TrackChange(dbEvent,
                () =>
                {
                    _dbContext.Set<DbEvent>().Add(dbEvent);
                    SaveChanges();
                    return true;
                }, hasInitialState: false, hasNewState: true);
        }

        public bool Update(TEvent @event, string id)
        {
            // Returns false when no row of this event type has this id; in that case nothing is
            // saved and no change is tracked.
            var existing = GetDbEvents().FirstOrDefault(e => e.Id == id);
            if (existing is null)
            {
                return false;
            }

            return TrackChange(existing,
                () =>
                {
                    var dbEvent = Map(@event);
                    // Only Data is copied: the row chosen by id keeps its Id, Type, CustomerId,
                    // DeviceId and CreatedOn even if the event carries other values.
                    existing.Data = dbEvent.Data;
                    _dbContext.Entry(existing).State = EntityState.Modified;
                    SaveChanges();
                    return true;
                }, hasInitialState: true, hasNewState: true);
        }

        public void SetAsSynchronizedForRange(DbEvent[] events)
        {
            // These settings stay changed on the shared context after the method returns.
            _dbContext.Configuration.AutoDetectChangesEnabled = false;
            _dbContext.Configuration.ValidateOnSaveEnabled = false;
            _dbContext.Configuration.ProxyCreationEnabled = false;
            _dbContext.Configuration.LazyLoadingEnabled = false;

            foreach (var @event in events)
            {
                @event.SynchronizedOn = DateTimeOffset.UtcNow;
                // Marking the entry Modified writes all columns of each row, not just
                // SynchronizedOn.
                _dbContext.Entry(@event).State = EntityState.Modified;
            }
            SaveChanges();
        }

        public void SetAsDeletedForRange(DbEvent[] events)
        {
            _dbContext.Configuration.AutoDetectChangesEnabled = false;
            _dbContext.Configuration.ValidateOnSaveEnabled = false;
            _dbContext.Configuration.ProxyCreationEnabled = false;
            _dbContext.Configuration.LazyLoadingEnabled = false;

            foreach (var @event in events)
            {
                // Each event has to be tracked by this context, for example one read through
                // GetDbEvents, for Remove to accept it.
                _dbContext.Set<DbEvent>().Remove(@event);
            }
            SaveChanges();
        }

        public bool Delete(string id)
        {
            var existing = GetDbEvents().FirstOrDefault(e => e.Id == id);
            if (existing is null)
            {
                return false;
            }

            return TrackChange(existing,
                () =>
                {
                    _dbContext.Set<DbEvent>().Remove(existing);
                    SaveChanges();
                    return true;
                }, hasInitialState: true, hasNewState: false);
        }

        /// <summary>
        /// Ids are copied with ToArray before deleting, and each delete is its own query and save;
        /// for ids a, b, c with filter ["b"], a and c are deleted and 2 is returned.
        /// </summary>
        public int DeleteAll(string[] idsExcludeFilter = null)
        {
            var count = 0;
            var currentIds = Get().Select(x => x.Id);
            if (idsExcludeFilter?.Any() == true)
            {
                currentIds = currentIds.Where(x => idsExcludeFilter.Contains(x) == false);
            }
            foreach (var id in currentIds.ToArray())
            {
                if (Delete(id))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Returns true when at least one row was written; validation errors become
        /// InvalidOperationException with their messages, concurrency and retry-limit errors become
        /// Exception with fixed messages, and anything else is rethrown unchanged.
        /// </summary>
        protected bool SaveChanges()
        {
            try
            {
                return _dbContext.SaveChanges() > 0;
            }
            catch (DbEntityValidationException ex)
            {
                throw new InvalidOperationException(
                    $"Unable to perform save. {ex.GetMessage()}", ex);
            }
            catch (DbUpdateConcurrencyException ex)
            {
                throw new Exception(ExceptionMessages.ConcurrencyExceptionMessage.ToString(), ex);
            }
            catch (RetryLimitExceededException ex)
            {
                throw new Exception(ExceptionMessages.RetryLimitExceededExceptionMessage.ToString(), ex);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The initial snapshot must be taken before the action, because saving replaces original
        /// values; Delete passes hasNewState false, so no values are read from the removed row. The
        /// compiler fills callerMethodName with Add, Update or Delete.
        /// </summary>
        private bool TrackChange(DbEvent dbEvent, Func<bool> dbActionMethod, bool hasInitialState, bool hasNewState,
             [CallerMemberName] string callerMethodName = null)
        {
            ExpandoObject initialState = null;
            if (hasInitialState)
            {
                initialState = ChangeTrackingDefaultObjectDeepCopier.Copy<ExpandoObject>(
                    ((DbEvent)_dbContext.Entry(dbEvent).OriginalValues.ToObject()).ToEvent<TEvent>());
            }

            var result = dbActionMethod.Invoke();
            if (result)
            {
                ExpandoObject newState = null;
                if (hasNewState)
                {
                    newState = ChangeTrackingDefaultObjectDeepCopier.Copy<ExpandoObject>(
                        ((DbEvent)_dbContext.Entry(dbEvent).CurrentValues.ToObject()).ToEvent<TEvent>());
                }

                ChangeTracking.TrackEntityChange(this, callerMethodName, typeof(TEvent), dbEvent.Id, initialState, newState);
            }
            return result;
        }

        private DbEvent Map(TEvent @event)
        {
            return new DbEvent
            {
                CustomerId = @event.CustomerId,
                DeviceId = @event.DeviceId,
                Id = @event.Id,
                Type = typeof(TEvent).Name,
                Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(@event))
            };
        }
    }
}
