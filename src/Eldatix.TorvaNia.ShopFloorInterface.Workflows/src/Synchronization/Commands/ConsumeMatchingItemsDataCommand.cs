using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Text;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// Template for consuming downloaded matching items. Derived classes prepare in
    /// OnExecuteStarted, handle one entry per ProcessData call and commit in OnExecuteCompleted,
    /// while OnExecuteFinally runs after any of these steps, even on failure.
    /// </summary>
    internal abstract class ConsumeMatchingItemsDataCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// Interlocking object.
        /// </summary>
        /// <remarks>
        /// For some reason this communication hangs unless API requests are synchronized.
        /// </remarks>
        private static readonly object _syncRoot = new object();
        protected readonly DownloadMatchingItemsContext Context;
        /// <summary>
        /// Defines the customer id value for context logging.
        /// </summary>
        protected readonly int _customerId;
        /// <summary>
        /// Defines the device id value for context logging.
        /// </summary>
        protected readonly string _deviceId;
        protected readonly LoggingContext _logContext;
        protected abstract void ProcessData(string id, string[] catalogItemIds);
        protected abstract void OnExecuteStarted(ISet<string> ids);
        protected abstract void OnExecuteCompleted();

        /// <summary>
        /// Initializes new instance of <see cref="ConsumeMatchingItemsDataCommand"/> class.
        /// </summary>
        /// <param name="context">Synchronization context.</param>
        /// <param name="customerId">The new customer id of context logging.</param>
        public ConsumeMatchingItemsDataCommand(DownloadMatchingItemsContext context, int customerId, string deviceId, LoggingContext logContext)
            : base(null)
        {

            Context = context;
            _logContext = logContext;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        protected virtual void OnExecuteFinally()
        {
        }

        /// <summary>
        /// Runs the command.
        /// </summary>
        protected override void OnExecute()
        {
            // On null or empty data it logs a skip and returns early, without the lock and without
            // calling any hook.
            if (Context.MatchingItemsData == null || !Context.MatchingItemsData.Any())
            {
                _logContext.LogEntitySynchronizationSkipped(_customerId, _deviceId, "MatchingItems");
                return;
            }

            // General lock so no other call can be made to the API while this is running.
            lock (_syncRoot)
            {
                // Collection of Id for matchingItems we know about
                var ids = new HashSet<string>(Context.MatchingItemsData.Select(x => x.Id));

                OnExecuteStarted(ids);

                try
                {
                    // Countable instead of collection so we don't have to keep all objects in memory (if such a dataset occur).
                    var successProcessCounter = 0;

                    var failedProcessCounter = 0;

                    // Process all!
                    foreach (var imi in Context.MatchingItemsData)
                    {
                        // Cancellation leaves the loop by throwing, so the data is not cleared and
                        // OnExecuteCompleted does not run, but OnExecuteFinally still does.
                        Token.ThrowIfCancellationRequested();

                        // A failing entry is counted and logged and does not stop the remaining
                        // entries.
                        try
                        {
                            ProcessData(imi.Id, imi.CatalogItemIds);
                            successProcessCounter++;
                        }
                        catch (Exception exception)
                        {
                            failedProcessCounter++;
                            _logContext.LogFailureEvent(exception);
                        }
                    }
                    // The data is cleared before the commit, so a repeat run finds nothing and
                    // logs a skip.
                    Context.MatchingItemsData = null;

                    OnExecuteCompleted();

                    // With 8 successes and 2 failures this logs 8 out of 10.
                    _logContext.Log.MatchingItemsDataSynchronized(_customerId, _deviceId, successProcessCounter, successProcessCounter + failedProcessCounter);
                }
                finally
                {
                    OnExecuteFinally();
                }
            }
        }
    }

    internal class ConsumeMatchingItemsDataToDatabaseCommand : ConsumeMatchingItemsDataCommand
    {
        /// <summary>
        /// Provides DB context.
        /// </summary>
        private readonly Func<IDbContext> _dbContextProvider;
        /// <summary>
        /// Defines database context.
        /// </summary>
        private IDbContext _dbContext;

        Dictionary<string, string> _cache;
        HashSet<string> _addedCache;

        /// <summary>
        /// Initializes new instance of <see cref="ConsumeMatchingItemsDataToDatabaseCommand"/> class.
        /// </summary>
        /// <param name="context">Synchronization context.</param>
        /// <param name="dbContextProvider">Database context provider.</param>
        /// <param name="customerId">The new customer id of context logging.</param>
        public ConsumeMatchingItemsDataToDatabaseCommand(DownloadMatchingItemsContext context, Func<IDbContext> dbContextProvider, int customerId, string deviceId, LoggingContext logContext)
            : base(context, customerId, deviceId, logContext)
        {
            _dbContextProvider = dbContextProvider;
        }

        protected override void OnExecuteStarted(ISet<string> ids)
        {
            // Prepare
            _dbContext = _dbContextProvider();
            // Change detection, validation, proxies and lazy loading are turned off. Entities are
            // only added or attached explicitly in ProcessData.
            _dbContext.Configuration.AutoDetectChangesEnabled = false;
            _dbContext.Configuration.ValidateOnSaveEnabled = false;
            _dbContext.Configuration.ProxyCreationEnabled = false;
            _dbContext.Configuration.LazyLoadingEnabled = false;

            // Holds keys already handled in this run, so a duplicate id is applied only once and
            // the first entry wins.
            _addedCache = new HashSet<string>();

            // TrimEnd on both object and DB to remove *possible* padding. (This seems to occur for Sqlite only?!)
            ids = new HashSet<string>(ids
                .Where(x => x != null)
                .Select(x => x?.TrimEnd()));
            // Maps each trimmed key to the Id as stored. For example, a stored "A1  " is found
            // under "A1".
            _cache = new Dictionary<string, string>();

            _dbContext.Set<DailyUseMatchingItemRelation>()
                .Filter(ids, x => ids.Contains(x.Id.TrimEnd()), x => x.Id, x => ids.Contains(x?.TrimEnd()))
                .ToList()
                .ForEach(x => _cache[x.TrimEnd()] = x);
        }

        protected override void ProcessData(string id, string[] catalogItemIds)
        {
            // A null id is skipped, yet the base class still counts it as a success.
            if (id == null)
            {
                return;
            }

            // Remove padding for extra safety.
            var key = id.TrimEnd();

            // Stored as UTF-8 JSON of the form {"CatalogItemIds":[...]}. A null array serializes
            // as null.
            var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
            {
                CatalogItemIds = catalogItemIds
            }));

            var itembyId = new DailyUseMatchingItemRelation()
            {
                Id = id,
                Data = json,
                HasMatchingItems = catalogItemIds != null && catalogItemIds.Length > 0
            };
            // A key that is new here and in the database is inserted, a known key is attached as
            // modified, and a key already handled is ignored.
            if (!_cache.ContainsKey(key) && !_addedCache.Contains(key))
            {
                _dbContext.Set<DailyUseMatchingItemRelation>().Add(itembyId);
                _addedCache.Add(key);
            }
            else if (!_addedCache.Contains(key))
            {
                // Uses the Id in its stored form so the attached entity matches the existing row
                // despite padding.
                itembyId.Id = _cache[key];
                _dbContext.AttachEntryCurrentValuesSetValues(itembyId);
                _addedCache.Add(key);
            }
        }

        protected override void OnExecuteCompleted()
        {
            // A single save writes every entry of the run together.
            _dbContext.SaveChanges();
        }

        protected override void OnExecuteFinally()
        {
            // The context may be null if OnExecuteStarted never created it.
            _dbContext?.Dispose();
            _dbContext = null;
        }
    }
}
