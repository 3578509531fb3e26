/*
 * Runs a queue of asynchronous operations, each paired with the item it acts on, in fixed-size
 * batches and folds their outcomes into one BulkOperationsResponse. Callers queue work with Add
 * and then call ExecuteAsync. Each batch starts its operations together and waits for all of them
 * before the next batch starts, so no more than the batch size run at once. Every task is wrapped
 * so that a fault becomes a failed OperationResponse instead of an exception. Subclasses shape
 * per-item and total results through the virtual GetOperationResponse,
 * GetOperationResponseOnException and GetResponse.
 */
using static System.FormattableString;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// Defines the operations to be performed in a bulk batch. It assists in executing operations in parallel/in batches
    /// and also provides statistics of the execution.
    /// </summary>
    /// <typeparam name="TItem">The type of the item the bulk operations is to be performed.</typeparam>
    /// <typeparam name="TOperationResponse">The type of the operation response.</typeparam>
    public abstract class BulkOperations<TItem, TOperationResponse>
        where TItem : class
    {
        /// <summary>
        /// Used only as the initial capacity of the queue and result lists; Add may queue more or
        /// fewer items than this.
        /// </summary>
        private readonly int _operationCount;
        /// <summary>
        /// Maximum number of operations started together; it must be positive, since ChunkBy
        /// divides each position by it.
        /// </summary>
        private readonly int _operationBatchSize;
        /// <summary>
        /// Operations are kept as factories, not started tasks, so nothing runs until ExecuteAsync
        /// invokes them. The order of Add calls is also the order of the results.
        /// </summary>
        private readonly List<(Func<Task<TOperationResponse>> taskFunc, TItem document)> _taskFuncs;

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkOperations{TItem,TOperationResponse}" /> class.
        /// </summary>
        /// <param name="operationCount">The operation count, which is the objects count to operate.</param>
        /// <param name="operationBatchSize">Size of the operation batch, 8 by default (optional).</param>
        protected BulkOperations(int operationCount, int operationBatchSize = 8)
        {
            _operationCount = operationCount;
            _operationBatchSize = operationBatchSize;
            _taskFuncs = new List<(Func<Task<TOperationResponse>>, TItem)>(_operationCount);
        }

        /// <summary>
        /// Starts when the object is built, not when ExecuteAsync runs, so TotalTimeTaken also
        /// counts the time spent queuing operations.
        /// </summary>
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        /// <summary>
        /// Adds the specified operation function to the bulk execution list.
        /// </summary>
        /// <param name="operationFunc">The operation function.</param>
        /// <param name="document">The document.</param>
        public void Add(Func<Task<TOperationResponse>> operationFunc, TItem document)
        {
            _taskFuncs.Add((operationFunc, document));
        }

        /// <summary>
        /// The method that executes the specified operations.
        /// </summary>
        /// <returns>Returns BulkOperationsResponse object.</returns>
        public async Task<BulkOperationsResponse<TItem>> ExecuteAsync()
        {
            var results = new List<OperationResponse>(_operationCount);
            var tasks = new List<Task<OperationResponse>>(_operationBatchSize);

            // With 20 queued operations and a batch size of 8, the batches hold operations 0-7,
            // 8-15 and 16-19 and run in that order.
            foreach (var taskBatch in ChunkBy(_taskFuncs, _operationBatchSize))
            {
                tasks.Clear();
                foreach (var func in taskBatch)
                {
                    // Invoking taskFunc here is what starts the operation. If it throws before
                    // returning a task, that exception is not captured, leaves ExecuteAsync, and
                    // later batches never run.
                    tasks.Add(CaptureOperationResponseAsync(func.taskFunc(), func.document));
                }

                // The wrapped tasks turn faults into results, so this await does not throw for a
                // failed operation.
                await Task.WhenAll(tasks);
                // Reading Result does not block here because every task has completed; results
                // keep queue order across batches.
                results.AddRange(tasks.Select(x => x.Result));
            }

            _stopwatch.Stop();

            return GetResponse(_stopwatch, results);
        }

        /// <summary>
        /// Gets the response of the execution.
        /// </summary>
        /// <param name="stopwatch">The stopwatch.</param>
        /// <param name="results">The results.</param>
        /// <returns>Returns BulkOperationsResponse object.</returns>
        protected virtual BulkOperationsResponse<TItem> GetResponse(Stopwatch stopwatch, List<OperationResponse> results)
        {
            // RequestUnitsConsumed is summed from the per-operation responses, so it stays 0
            // unless an override of GetOperationResponse fills it; failures keep execution order.
            return new BulkOperationsResponse<TItem>
            {
                TotalTimeTaken = stopwatch.Elapsed,
                TotalRequestUnitsConsumed = results.Sum(x => x.RequestUnitsConsumed),
                SuccessfulDocuments = results.Count(x => x.IsSuccessful),
                Failures = results.Where(x => !x.IsSuccessful).Select(x => (x.Item, x.Exception)).ToList()
            };
        }

        /// <summary>
        /// Groups items by integer division of each position by chunkSize, keeping order inside and
        /// across groups; a chunkSize of 0 throws DivideByZeroException when the groups are
        /// enumerated.
        /// </summary>
        private static IEnumerable<IEnumerable<U>> ChunkBy<U>(IEnumerable<U> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value));
        }

        /// <summary>
        /// Represents the response of the operation, it represents successful and failed result.
        /// </summary>
        protected class OperationResponse
        {
            /// <summary>
            /// Gets or sets the item to which the operation had been performed.
            /// </summary>
            public TItem Item { get; set; }

            /// <summary>
            /// Gets or sets the request units consumed for a particular operation.
            /// </summary>
            public double RequestUnitsConsumed { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the operation is successful.
            /// </summary>
            public bool IsSuccessful { get; set; }

            /// <summary>
            /// Gets or sets the exception which contains the error message from the operation execution.
            /// </summary>
            public Exception Exception { get; set; }
        }

        /// <summary>
        /// Awaits an already started operation and maps either its result or any exception onto an
        /// OperationResponse, so one failure does not stop its batch.
        /// </summary>
        private async Task<OperationResponse> CaptureOperationResponseAsync(Task<TOperationResponse> task, TItem item)
        {
            try
            {
                var response = await task;
                return GetOperationResponse(response, item);
            }
            catch (Exception ex)
            {
                return GetOperationResponseOnException(ex, item);
            }
        }

        /// <summary>
        /// Gets the operation response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="item">The item.</param>
        /// <returns>Returns OperationResponse object.</returns>
        protected virtual OperationResponse GetOperationResponse(TOperationResponse response, TItem item)
        {
            return new OperationResponse
            {
                Item = item,
                IsSuccessful = true
            };
        }

        /// <summary>
        /// Gets the operation response on exception.
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <param name="item">The item.</param>
        /// <returns>Returns OperationResponse object.</returns>
        protected virtual OperationResponse GetOperationResponseOnException(Exception ex, TItem item)
        {
            return new OperationResponse
            {
                Item = item,
                IsSuccessful = false,
                Exception = ex
            };
        }
    }
}
