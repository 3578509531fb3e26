/*
 * Pushes unsynchronized events of type T from the local event repository to the events service in
 * batches. Batches are ordered by InternalId, and each one is marked synchronized once it has been
 * posted. After the loop, synchronized events older than seven days are soft-deleted. Each batch
 * runs through a small command chain that posts it, marks it and adds to a running count, with an
 * exception step that logs failures. Events whose DeviceId is null or empty are treated as
 * belonging to this device in both batching and cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Events.Client;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class PostEventsCommand<T> : RetrySuccessorHandlerCommand where T : DeviceEvent
    {
        #region Fields

        private readonly IEventsClient _eventsClient;
        private readonly IEventDbRepository<T> _eventDbRepository;
        protected readonly LoggingContext _logContext;
        /// <summary>
        /// Age limit for synchronized events. Anything synchronized earlier than this before now is
        /// deleted by the cleanup step.
        /// </summary>
        private static TimeSpan SynchronizedEventsLifetime = TimeSpan.FromDays(7);
        private readonly AsyncWorkflowContext _context;
        private readonly int _customerId;
        private readonly string _deviceId;

        #endregion Fields

        public PostEventsCommand(
            AsyncWorkflowContext context,
            int customerId,
            string deviceId,
            IEventsClient eventsClient,
            IEventDbRepository<T> eventDbRepository,
            LoggingContext logContext)
        {
            _eventsClient = eventsClient;
            _eventDbRepository = eventDbRepository;
            _logContext = logContext;
            _context = context;
            _customerId = customerId;
            _deviceId = deviceId;
            // Uses the workflow context's token, so cancelling that source stops both the batch
            // loop and the cleanup.
            Token = _context.CancellationTokenSource.Token;
        }

        protected override void OnExecute()
        {
            int synchronizedCount = 0;
            int deletedCount = 0;
            int keptCount = 0;
            string eventType = typeof(T).Name;
            int batchSize = ScalabilitySettings.Instance.BatchSize;
            // The first query fetches events with InternalId above -1; later queries start after
            // the highest id already processed.
            int lastEventInternalId = -1;
            DbEvent[] eventBatch = GetNextBatch(lastEventInternalId, batchSize, _customerId);
            while (eventBatch.Length > 0)
            {
                Token.ThrowIfCancellationRequested();
                // Paging by the last id keeps a batch from being fetched twice in one run. For
                // example, with a batch size of 100, ids 1–100 are taken first and the next query
                // asks for ids above 100.
                lastEventInternalId = eventBatch.Max(x => x.InternalId);

                CommandSuccessorConnector commandConnector = new CommandSuccessorConnector();
                // First link in the chain, which routes exceptions from the following commands to
                // TraceException.
                commandConnector.Add(new OnExceptionCommand(true, TraceException));
                ClientEvent[] clientEvents = eventBatch.Select(x => new ClientEvent() { Type = x.Type, Data = x.Data }).ToArray();
                commandConnector.Add(new PostEventAsyncCommand(_eventsClient, clientEvents, _customerId));
                commandConnector.Add(new ExecuteActionCommand(_ =>
                {
                    _eventDbRepository.SetAsSynchronizedForRange(eventBatch);
                }));
                // The count grows only after the marking step has run, and it is cumulative.
                // Batches of 50 and then 30 are logged as 50 and then 80.
                commandConnector.Add(new ExecuteActionCommand(_ => { synchronizedCount += eventBatch.Length; }));
                ((IExecCommand)commandConnector.FirstCommand).Execute(Token);

                _logContext.Log.EventsBunchSynchronized(_customerId, _deviceId, synchronizedCount, eventType);
                eventBatch = GetNextBatch(lastEventInternalId, batchSize, _customerId);
            }
            ExecuteCleanUp(out deletedCount, out keptCount, _customerId);

            _logContext.Log.EventsSynchronized(_customerId, _deviceId, synchronizedCount, eventType, deletedCount, keptCount);
        }

        /// <summary>
        /// Returns up to batchSize events that are not yet synchronized, belong to the customer and
        /// this device (or have no device), and have ids above the bound, in ascending id order.
        /// </summary>
        private DbEvent[] GetNextBatch(long eventLastId, int batchSize, int customerId)
        {
            return _eventDbRepository
                .GetDbEvents()
                .Where(x => x.InternalId > eventLastId && x.SynchronizedOn == null && x.CustomerId == customerId)
                .Where(x => x.DeviceId == _deviceId || x.DeviceId == null || x.DeviceId == "")
                .OrderBy(x => x.InternalId)
                .Take(batchSize)
                .ToArray();
        }

        /// <summary>
        /// Loads every synchronized event for the customer and device into memory and compares each
        /// SynchronizedOn with the cutoff in code. For example, in a run on day 10 the cutoff is
        /// day 3: an event synchronized on day 2 is deleted and one synchronized on day 5 is kept.
        /// </summary>
        private void ExecuteCleanUp(out int deletedCount, out int keptCount, int customerId)
        {
            Token.ThrowIfCancellationRequested();

            var keepEventDate = DateTimeOffset.UtcNow.Subtract(SynchronizedEventsLifetime);
            deletedCount = 0;
            keptCount = 0;

            try
            {
                List<DbEvent> eventsToDelete = new List<DbEvent>();
                var querry = _eventDbRepository.GetDbEvents();
                var eventsToRemove = querry
                    .Where(e => e.CustomerId == customerId && e.SynchronizedOn != null)
                    .Where(e => e.DeviceId == _deviceId || e.DeviceId == null || e.DeviceId == "")
                    .ToArray();
                foreach (var dbEvent in eventsToRemove)
                {
                    Token.ThrowIfCancellationRequested();
                    // Strict comparison, so an event synchronized exactly at the cutoff is kept.
                    if (dbEvent.SynchronizedOn < keepEventDate)
                    {
                        eventsToDelete.Add(dbEvent);
                        ++deletedCount;
                    }
                    else
                        ++keptCount;
                }
                // Called even when the list is empty.
                _eventDbRepository.SetAsDeletedForRange(eventsToDelete.ToArray());
            }
            catch (Exception exc) when (!exc.IsOperationCanceledException())
            {
                TraceException(exc);
                throw;
            }
        }

        private void TraceException(Exception exception)
        {
            // For an AggregateException, such as one thrown by Wait, only the first inner
            // exception is logged; any other exception is logged as it is.
            _logContext.LogFailureEvent((exception as AggregateException)?.InnerExceptions?.First() ?? exception);
        }
    }
}
