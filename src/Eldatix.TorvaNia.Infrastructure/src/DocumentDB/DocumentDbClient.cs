/*
 * Wraps one Cosmos DB container behind the repository's client interfaces: LINQ queries,
 * single-item writes under a retry policy, bulk upserts, patches and stored-procedure bulk
 * deletes. CosmosClient instances live in a static cache keyed by connection string and are shared
 * by every instance. A static per-container context records whether the two delete stored
 * procedures have been registered, so registration runs at most once per container per process in
 * the normal case. Synchronous members block on the SDK's async calls. Bulk deletes call a stored
 * procedure repeatedly until it reports no continuation, and sum the deleted counts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Azure.Cosmos;
using Microsoft.Azure.Cosmos.Fluent;
using Microsoft.Azure.Cosmos.Scripts;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Application.Insights.CosmosDB;
using Eldatix.TorvaNia.Application.Insights.Configuration;
using Eldatix.TorvaNia.Application.Insights.Extensions;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Eldatix.TorvaNia.Infrastructure.Properties;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    internal class DocumentDbClient : IDocumentDbClient, INonSqlReadOnlyClient, INonSqlWriteOnlyClient
    {
        /// <summary>
        /// Shared by every client for the same connection string, database and collection. The
        /// flags spare repeated stored-procedure creation calls.
        /// </summary>
        private class ClientContext
        {
            public CosmosClient Client { get; set; }
            public bool SpDeleteEventsIsCreated { get; set; }
            public bool SpDeleteDataIsCreated { get; set; }
        }

        /// <summary>
        /// Runs one delete batch, returns how many documents it removed, and reports whether
        /// another call is needed.
        /// </summary>
        private delegate int DeleteBatch(out bool shouldContinue);

        /// <summary>
        /// Keyed by connection string, database and collection. Neither cache includes the
        /// authorization key, so the key passed when a connection string is first seen is the one
        /// its shared CosmosClient keeps.
        /// </summary>
        private static readonly ConcurrentDictionary<(string, string, string), ClientContext> Contexts = new ConcurrentDictionary<(string, string, string), ClientContext>();
        private static readonly ConcurrentDictionary<string, CosmosClient> Clients = new ConcurrentDictionary<string, CosmosClient>();

        /// <summary>
        /// Batch size handed to UpsertItemsAsync for bulk upserts.
        /// </summary>
        private const int BulkOperationBatchSize = 16;

        /// <summary>
        /// These ids must match the ids the procedures are registered under in
        /// CreateStoredProcedure, whose bodies come from the Resource strings.
        /// </summary>
        private const string SP_DeleteCustomerEvents = "deleteCustomerEvents2";
        private const string SP_DeleteCustomerData = "deleteCustomerData";

        private readonly string _databaseName;
        private readonly string _collection;
        private readonly ClientContext _context;
        private readonly Container _container;

        private static ClientContext GetClientContext(string connectionString, string key, string database, string collection)
        {
            // Under a race, ConcurrentDictionary.GetOrAdd may run the factory more than once but
            // stores only one context. The inner Clients cache still keeps a single CosmosClient
            // per connection string.
            return Contexts.GetOrAdd((connectionString, database, collection), _ => CreateClientContext(connectionString, key));
        }

        private static ClientContext CreateClientContext(string connectionString, string key)
        {
            return new ClientContext
            {
                Client = Clients.GetOrAdd(connectionString, c =>
                {
                    // Bulk execution and direct mode are enabled. Throttled requests are retried
                    // up to 30 times, within a total wait taken from the HTTP timeout setting.
                    // Every request passes through the telemetry handler.
                    var clientBuilder = new CosmosClientBuilder(connectionString, key)
                        .WithBulkExecution(true)
                        .WithConnectionModeDirect()
                        .WithThrottlingRetryOptions(TimeSpan.FromSeconds(ScalabilitySettings.Instance.HttpClientDefaultTimeOutInSeconds), 30)
                        .AddCustomHandlers(new ApplicationInsightsTelemetryRequestHandler(new ApplicationInsightsTelemetryEvents
                        {
                            OnCosmosRequestStarted = (telemetryRequest, requestMessage) =>
                            {
                                // if user in thread then get customer id and append to telemetry request
                                if (Thread.CurrentPrincipal.TryGetCustomerId(out var customerId))
                                {
                                    // User name and customer id are added to the telemetry only
                                    // when the principal carries a customer id. Calls without one
                                    // are tracked without these properties.
                                    var userName = Thread.CurrentPrincipal.GetUserName();
                                    telemetryRequest.AddProperty("x-selvovel-user_name", userName);
                                    telemetryRequest.AddProperty("x-selvovel-customer_id", customerId.ToString());
                                }
                            }
                        })
                        );

                    return clientBuilder.Build();
                })
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentDbClient" /> class.
        /// </summary>
        /// <param name="connectionString">The service endpoint to use to create the client.</param>
        /// <param name="key">The authorization key to use to create the client.</param>
        /// <param name="databaseName">The Database</param>
        /// <param name="collection">The collection</param>
        public DocumentDbClient(string connectionString, string key, string databaseName, string collection)
        {
            _databaseName = databaseName;
            _collection = collection;
            _context = GetClientContext(connectionString, key, _databaseName, _collection);
            // GetContainer only builds a reference and makes no service call, so a wrong database
            // or collection shows up on the first operation.
            _container = _context.Client.GetContainer(_databaseName, _collection);
        }

        public IQueryable<T> Get<T>() where T : class
        {
            // MaxItemCount -1 lets the service choose the page size. Synchronous execution is
            // allowed so callers can enumerate the query directly, as the repository does with
            // AsEnumerable.
            return Get<T>(allowSynchronousQueryExecution: true, continuationToken: default, options: new QueryRequestOptions { MaxItemCount = -1 });
        }

        public IQueryable<T> Get<T>(string continuationToken, int maxPageSize) where T : class
        {
            // Paged reads disallow synchronous execution, and the continuation token is capped at
            // 3 KB so it stays small enough to hand back to callers.
            return Get<T>(allowSynchronousQueryExecution: false, continuationToken, new QueryRequestOptions
            {
                MaxItemCount = maxPageSize,
                ResponseContinuationTokenLimitInKb = 3
            });
        }

        private IQueryable<T> Get<T>(bool allowSynchronousQueryExecution, string continuationToken, QueryRequestOptions options) where T : class
        {
            return _container.GetItemLinqQueryable<T>(
                allowSynchronousQueryExecution: allowSynchronousQueryExecution,
                continuationToken: continuationToken,
                requestOptions: options);
        }

        public bool BulkUpsert<T>(ICollection<T> data) where T : class
        {
            // Blocks the calling thread until the async upsert finishes, and rethrows its failure
            // wrapped in an AggregateException.
            return BulkUpsertAsync(data).Result;
        }

        public async Task<bool> BulkUpsertAsync<T>(ICollection<T> data) where T : class
        {
            var response = await _container.UpsertItemsAsync(data, BulkOperationBatchSize);

            // With 10 documents and 2 recorded failures, the message reads "Unable to upsert 2 out
            // of 10 documents", and each failed item is attached with its exception.
            if (response.Failures.Count > 0)
            {
                throw new DocumentDbInvalidOperationException($"Unable to upsert {response.Failures.Count} out of {data.Count} documents.", response.Failures.Select(x => ((object)x.Item1, x.Item2)));
            }

            // Catches shortfalls with no recorded failure. For example, 10 documents with 8
            // successes and no failures reports 2 unknown failures.
            if (response.SuccessfulDocuments < data.Count)
            {
                throw new DocumentDbInvalidOperationException($"Unable to upsert {data.Count - response.SuccessfulDocuments} out of {data.Count} documents. Failure unknown.", null);
            }

            return true;
        }

        public bool Insert<T>(T data) where T : class
        {
            // Wait rethrows any failure wrapped in an AggregateException. The lambda uses the
            // field rather than its parameter, but both refer to the same container.
            _container.RunWithRetryPolicy(container => _container.CreateItemAsync(data).Wait());
            return true;
        }

        public async Task<bool> InsertAsync<T>(T data) where T : class
        {
            await _container.RunWithRetryPolicyAsync(container => _container.CreateItemAsync(data));
            return true;
        }

        public bool Replace<T>(T data) where T : class, IIdentifyableType
        {
            return Replace(data.Id, data);
        }

        public bool Replace<T>(string id, T data) where T : class
        {
            // id must be the document's id. The partition key is left for the SDK to work out.
            _container.RunWithRetryPolicy(container => container.ReplaceItemAsync(data, id).Wait());
            return true;
        }

        public async Task<bool> UpsertAsync<T>(T data) where T : class
        {
            await _container.RunWithRetryPolicyAsync(container => _container.UpsertItemAsync(data));
            return true;
        }

        public async Task<object> CreateAsync<T>(T data, CancellationToken cancellationToken)
        {
            return await _container.RunWithRetryPolicyAsync(container => container.CreateItemAsync(data, cancellationToken: cancellationToken));
        }

        public async Task<object> PatchAsync<T>(string id, int customerId, ExpandoObject partialData, CancellationToken cancellationToken)
        {
            // The partition key is the customer id, matching how the repository stamps documents.
            // The operations come from flattening partialData, starting with an empty parent path.
            return await _container.RunWithRetryPolicyAsync(container => container.PatchItemAsync<T>(id: id, partitionKey: new PartitionKey(customerId), GetPatchOperations(partialData), cancellationToken: cancellationToken));
        }

        /// <summary>
        /// Walks the object depth-first and collects one Replace per leaf into a single shared
        /// list. {Document: {Name: "x", Address: {City: "y"}}} yields /Document/Name and
        /// /Document/Address/City. A null leaf becomes a Replace with null. Only the outermost
        /// call's array is used.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "argument is guaranteed to not be null here")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "argument is guaranteed to not be null here")]
        private PatchOperation[] GetPatchOperations(ExpandoObject entity, List<PatchOperation> operations = default(List<PatchOperation>), string parentPath = default(string))
        {
            if (operations == null)
            {
                operations = new List<PatchOperation>();
            }

            foreach (var property in entity)
            {
                if (property.Value is ExpandoObject expandoObject)
                {
                    GetPatchOperations(expandoObject, operations, parentPath + "/" + property.Key);
                }
                else
                {
                    operations.Add(PatchOperation.Replace(parentPath + "/" + property.Key, property.Value));
                }
            }

            return operations.ToArray();
        }

        /// <summary>
        /// A missing CustomerId falls back to partition key 0 through GetValueOrDefault.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "argument is guaranteed to not be null here")]
        public bool DeleteOne<T>(T data) where T : class, IIdentifyableType, ICustomerType
        {
            return DeleteOne<T>(data.Id, data.CustomerId.GetValueOrDefault());
        }

        public bool DeleteOne<T>(string id, double partitionKey) where T : class
        {
            _container.RunWithRetryPolicyAsync(container => container.DeleteItemAsync<T>(id, new PartitionKey(partitionKey))).Wait();
            return true;
        }

        public bool DeleteOne<T>(string id, string partitionKey) where T : class
        {
            _container.RunWithRetryPolicyAsync(container => container.DeleteItemAsync<T>(id, new PartitionKey(partitionKey))).Wait();
            return true;
        }

        /// <summary>
        /// An empty or null typeName deletes all of the customer's documents with the data
        /// procedure and the Customer filter. Otherwise only documents of that type are deleted,
        /// with the events procedure. The matching procedure is registered before the first batch
        /// runs.
        /// </summary>
        public int BulkDeleteCustomerData(int customerId, string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                CreateDeleteDataStoredProcedureIfNotExists(customerId);
            }
            else
            {
                CreateDeleteEventsStoredProcedureIfNotExists(customerId);
            }

            var total = 0;

            // In the data branch the customer id serves as both partition key and customer
            // argument.
            DeleteBatch deleteFunc =
                string.IsNullOrEmpty(typeName)
                    ? (out bool shouldContinue) => BulkDeleteCustomerDataInternal(customerId, customerId, DocumentDbCollectionFilter.Customer(customerId), out shouldContinue)
                    : new DeleteBatch((out bool shouldContinue) => BulkDeleteCustomerEventsInternal(customerId, typeName, out shouldContinue));

            // The stored procedure deletes one batch per call and signals continuation. The loop
            // runs until it stops, and the caller stays blocked meanwhile. A failed batch ends the
            // loop with an exception.
            Task.Run(async () =>
            {
                var shouldContinue = false;
                do
                {
                    total += deleteFunc(out shouldContinue);
                } while (shouldContinue);
            }).Wait();


            return total;
        }

        /// <summary>
        /// The filter is evaluated once, with the customer id, and every batch runs in the brandId
        /// partition. For example, Management with customer 7 sends "r.Document.CustomerId = 7" on
        /// each call.
        /// </summary>
        public int BulkDeleteFilteredCustomerData(int brandId, int customerId, Func<int, string> filter)
        {
            CreateDeleteDataStoredProcedureIfNotExists(customerId);
            var evaluatedFilter = filter(customerId);
            var total = 0;
            Task.Run(async () =>
            {
                var shouldContinue = false;
                do
                {
                    total += BulkDeleteCustomerDataInternal(brandId, customerId, evaluatedFilter, out shouldContinue);
                } while (shouldContinue);
            }).Wait();

            return total;
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes", Justification = "needs investigation")]
        private int BulkDeleteCustomerEventsInternal(int customerId, string typeName, out bool shouldContinue)
        {
            try
            {
                var options = new QueryRequestOptions
                {
                    PartitionKey = new PartitionKey(customerId)
                };

                // The procedure returns a JSON string that is mapped onto the deleted/continuation
                // template. {"deleted":100,"continuation":true} yields 100 and makes the caller's
                // loop run another batch.
                var response = JsonConvert.DeserializeAnonymousType(
                    _container.Scripts.ExecuteStoredProcedureAsync<string>(SP_DeleteCustomerEvents, new PartitionKey(customerId), new object[] { customerId, typeName }).Result.Resource,
                    new
                    {
                        deleted = 0,
                        continuation = false
                    }
                );

                shouldContinue = response.continuation;
                return response.deleted;
            }
            catch (Exception ex)
            {
                // The error is logged with customer and collection, then rethrown, so the caller's
                // Wait surfaces it and the loop stops.
                InfrastructureEventSource.Log.ErrorWhenBulkDelete(customerId, _collection, ex.ToString());
                shouldContinue = false;
                throw;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes", Justification = "needs investigation")]
        private int BulkDeleteCustomerDataInternal(int partitionKey, int customerId, string filter, out bool shouldContinue)
        {
            try
            {
                var options = new QueryRequestOptions
                {
                    PartitionKey = new PartitionKey(partitionKey)
                };

                var response = JsonConvert.DeserializeAnonymousType(
                    _container.Scripts.ExecuteStoredProcedureAsync<string>(SP_DeleteCustomerData, new PartitionKey(partitionKey), new object[] { customerId, filter }).Result.Resource,
                    new
                    {
                        deleted = 0,
                        continuation = false
                    }
                );

                shouldContinue = response.continuation;
                return response.deleted;
            }
            catch (Exception ex)
            {
                InfrastructureEventSource.Log.ErrorWhenBulkDelete(customerId, _collection, ex.ToString());
                shouldContinue = false;
                throw;
            }
        }

        /// <summary>
        /// The flag lives on the shared context, so later clients for the same container skip this
        /// step. Two concurrent first calls can both reach CreateStoredProcedure; the slower one
        /// gets the already-exists case and logs that.
        /// </summary>
        private void CreateDeleteEventsStoredProcedureIfNotExists(int customerId)
        {
            if (_context.SpDeleteEventsIsCreated)
            {
                return;
            }
            var spResult = CreateStoredProcedure(SP_DeleteCustomerEvents, Resource.deleteCustomerEvents2);

            // mark as created, regardless if the sp already existed or not since it exists at this point
            _context.SpDeleteEventsIsCreated = true;

            InfrastructureEventSource.Log.CreatingCosmosDbStoredProcedure(customerId, spResult ? $"{SP_DeleteCustomerEvents} successfully created" : $"{SP_DeleteCustomerEvents} already exists");
        }

        private void CreateDeleteDataStoredProcedureIfNotExists(int customerId)
        {
            if (_context.SpDeleteDataIsCreated)
            {
                return;
            }
            var spResult = CreateStoredProcedure(SP_DeleteCustomerData, Resource.deleteCustomerData);

            // mark as created, regardless if the sp already existed or not since it exists at this point
            _context.SpDeleteDataIsCreated = true;

            InfrastructureEventSource.Log.CreatingCosmosDbStoredProcedure(customerId, spResult ? $"{SP_DeleteCustomerData} successfully created" : $"{SP_DeleteCustomerData} already exists");
        }

        /// <summary>
        /// Returns true when the procedure is created, and false when an inner error message
        /// contains "already exists". Other failures are rethrown. Result wraps SDK errors, which
        /// is why AggregateException is caught.
        /// </summary>
        private bool CreateStoredProcedure(string id, string body)
        {
            try
            {
                var sp = new StoredProcedureProperties
                {
                    Id = id,
                    Body = body
                };

                _ = _container.Scripts.CreateStoredProcedureAsync(sp).Result;

                return true;
            }
            catch (AggregateException ex)
            {
                if (ex.InnerExceptions.Any(x => x.Message.Contains("already exists")))
                {
                    return false;
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
