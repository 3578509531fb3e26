/*
 * Provides the shared base for the typed event services and the bulk runner it uses for Cosmos DB
 * writes. EventService<T> forwards reads, inserts, updates and deletes to its repository and calls
 * the OnCreated/OnUpdated hooks after writes. CreateOrIgnoreAsync stores a batch of events and
 * counts a Cosmos conflict as an already-present event. When the repository has async creation, it
 * queues one CreateOrIgnore call per event on EventBulkOperations; otherwise it checks and inserts
 * the events one at a time.
 */
using Microsoft.Azure.Cosmos;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Events.Services
{
    public class EventBulkOperations : Infrastructure.BulkOperations<Event, object>
    {
        public EventBulkOperations(int operationCount, int operationBatchSize = 8)
            : base(operationCount, operationBatchSize)
        {
        }

        protected override OperationResponse GetOperationResponse(object response, Event item)
        {
            // Only a response whose runtime type is ItemResponse<Event> is reported here as a
            // success with its request charge. Null, which CreateOrIgnore returns for a conflict,
            // and any other type go to the base handling.
            var itemResponse = response as ItemResponse<Event>;
            if (itemResponse is object)
            {
                return new OperationResponse
                {
                    Item = item,
                    IsSuccessful = true,
                    RequestUnitsConsumed = itemResponse.RequestCharge
                };
            }

            return base.GetOperationResponse(response, item);
        }

        protected override OperationResponse GetOperationResponseOnException(Exception ex, Event item)
        {
            // A CosmosException becomes a failed response that keeps the exception and the charge
            // it reports; any other exception uses the base handling.
            var cosmosException = ex as CosmosException;
            if (cosmosException is object)
            {
                return new OperationResponse
                {
                    Item = item,
                    RequestUnitsConsumed = cosmosException.RequestCharge,
                    IsSuccessful = false,
                    Exception = cosmosException
                };
            }

            return base.GetOperationResponseOnException(ex, item);
        }
    }

    public abstract class EventService<T> : Contracts.Services.IEventService<T> where T : Event
    {
        protected readonly IEventRepository<T> Repository;

        /// <summary>
        /// Batch size passed to EventBulkOperations in place of its default of 8.
        /// </summary>
        private const int BulkOperationBatchSize = 16;

        protected EventService(IEventRepository<T> repository)
        {
            Repository = repository;
        }

        public IQueryable<T> Get()
        {
            return Repository.Get();
        }

        public T Get(string id)
        {
            return Repository.Get(id);
        }

        public void Insert(T @event)
        {
            // OnCreated runs only after Add returns, so an Add that throws skips the hook.
            Repository.Add(@event);
            OnCreated(@event);
        }

        public void Update(T @event)
        {
            Repository.Update(@event, @event.Id);
            OnUpdated(@event);
        }

        private bool InsertOrIgnore(T @event)
        {
            // Projects to Id alone and takes the first match; no match gives null, which means the
            // event is new and gets inserted.
            if (Repository.Get().Where(e => e.Id == @event.Id).Select(x => new { x.Id }).AsEnumerable().FirstOrDefault()?.Id == null)
            {
                Insert(@event);
                return true;
            }

            return false;
        }

        public async Task<Contracts.Services.CreateOrIgnoreResult> CreateOrIgnoreAsync(T[] events, CancellationToken token)
        {
            var createOrIgnoreResult = new Contracts.Services.CreateOrIgnoreResult();

            // The bulk path needs the async CreateAsync; any other repository falls back to the
            // one-by-one loop below.
            if (Repository is Infrastructure.IAsyncCustomerRepository<T> asyncRepo)
            {
                var createdEvents = new ConcurrentBag<T>();
                var ignoredEvents = new ConcurrentBag<T>();

                var bulkOperations = new EventBulkOperations(events.Length, BulkOperationBatchSize);

                foreach (var item in events)
                {
                    bulkOperations.Add(() => CreateOrIgnore(asyncRepo, item, createdEvents, ignoredEvents, token), item);
                }

                var response = await bulkOperations.ExecuteAsync();

                var exceptionsList = new List<Exception>();

                // Example: with 5 events, 2 conflicts and 1 other error, the message reads "Unable
                // to insert 1 out of 5 documents.", and the 2 created events still get OnCreated
                // before the combined throw.
                if (response.Failures.Count > 0)
                {
                    exceptionsList.Add(new AggregateException(
                        $"Unable to insert {response.Failures.Count} out of {events.Length} documents.", response.Failures.Select(x => x.Item2).ToArray()));
                }

                // Created counts only events whose OnCreated hook succeeded; a hook failure is
                // collected and the loop goes on with the next event.
                foreach (var item in createdEvents)
                {
                    try
                    {
                        OnCreated(item);
                        createOrIgnoreResult.Created++;
                    }
                    catch (Exception ex)
                    {
                        exceptionsList.Add(ex);
                    }
                }

                foreach (var item in ignoredEvents)
                {
                    createOrIgnoreResult.Ignored++;
                }

                // The throw replaces the result, so the caller gets no counts whenever a write or
                // a hook failed, although the events that were created stay stored.
                if (exceptionsList.Count > 0)
                {
                    throw new AggregateException("Creating and/or ignoring events failed.", exceptionsList.ToArray());
                }
            }
            else
            {
                // Each event is checked and inserted in order. An exception from Insert stops the
                // loop, leaves earlier events stored and returns no result.
                foreach (var item in events)
                {
                    if (InsertOrIgnore(item))
                    {
                        createOrIgnoreResult.Created++;
                    }
                    else
                    {
                        createOrIgnoreResult.Ignored++;
                    }
                }
            }

            return createOrIgnoreResult;
        }

        private async Task<object> CreateOrIgnore(Infrastructure.IAsyncCustomerRepository<T> repository, T @event, ConcurrentBag<T> createdEvents, ConcurrentBag<T> ignoredEvents, CancellationToken token)
        {
            try
            {
                // Only a 409 Conflict is caught: it marks the event ignored and returns null. Any
                // other exception propagates to the bulk runner, which records it as a failure.
                var result = await repository.CreateAsync(@event, token);
                createdEvents.Add(@event);
                return result;
            }
            catch (CosmosException e) when (e.StatusCode == HttpStatusCode.Conflict)
            {
                ignoredEvents.Add(@event);
            }

            return null;
        }

        public bool Delete(string id)
        {
            return Repository.Delete(id);
        }

        /// <summary>
        /// Hooks for subclasses, called after a successful Insert, Update or bulk create; here they
        /// do nothing.
        /// </summary>
        protected virtual void OnCreated(T @event)
        {
        }

        protected virtual void OnUpdated(T @event)
        {
        }
    }
}
