/*
 * Polls a task service for batches of queued task entries whose names are on a watched list and
 * runs them one after another. When the queue stays full or a batch runs too long, it starts extra
 * workers of the same kind. DoWorkAsync fetches a batch and hands it to RunTasksAsync, which
 * postpones entries that conflict with runs already in progress and passes the rest to
 * RunTaskAsync. RunTaskAsync sets per-thread service claims, records status changes in the task
 * service and deletes the entry afterwards. All instances share static state: live worker counts
 * per name and a customer lookup cache.
 */
using Eldatix.TorvaNia.Application.Insights.Operations;
using Eldatix.TorvaNia.Application.Workflows.Helpers;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Tasks.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TaskStatus = Eldatix.TorvaNia.Tasks.Contracts.TaskStatus;

namespace Eldatix.TorvaNia.Application.Workflows.Workers
{
    /// <summary>
    /// Each instance polls on the base class interval. Spawned instances carry a list of
    /// low-priority customer ids, which is passed on to GetTasksForExecution.
    /// </summary>
    public class TaskAsyncWorker : AsyncWorker
    {
        /// <summary>
        /// Shared by all workers. It only picks the random postponement offset in RunTasksAsync.
        /// </summary>
        private static readonly Random RandomGenerator = new Random();
        /// <summary>
        /// Live worker count keyed by Name, so every worker watching the same task list adds to one
        /// counter. It is incremented in the constructor and decremented in DoCleanUpAsync.
        /// </summary>
        private static readonly ConcurrentDictionary<string, int> WorkersCount = new ConcurrentDictionary<string, int>();

        private readonly Action<Action<ITasksService>> _tasksServiceExecutor;
        private readonly Action<Action<ISystemEventService>> _systemEventServiceExecutor;
        private readonly Func<int, Task<(int CustomerId, string ShortName)>> _asyncCustomerProvider;
        private readonly Func<TaskEntry, AsyncWorkflowTask> _taskFactory;
        private readonly string[] _tasksToWatch;
        private readonly TaskWorkerOptions _options;
        /// <summary>
        /// Null for workers built with the public constructor. Spawned workers get a de-duplicated
        /// array.
        /// </summary>
        private readonly int[] _lowPriorityCustomers;
        /// <summary>
        /// Shared across all workers. Holds only successful lookups of ids of 1 or more, and
        /// nothing is ever removed from it here.
        /// </summary>
        private static readonly ConcurrentDictionary<int, (int CustomerId, string ShortName)> CustomerCache = new ConcurrentDictionary<int, (int, string)>();

        public TaskAsyncWorker(
            int intervalMs,
            Action<Action<ITasksService>> executeOnTaskService,
            Action<Action<ISystemEventService>> executeOnEventService,
            Func<int, Task<(int, string)>> getBrandIdAndShortName,
            Func<TaskEntry, AsyncWorkflowTask> createWorkflowTask,
            string[] tasksToRun,
            TaskWorkerOptions options) : base(intervalMs, WorkflowsEventSource.Log)
        {
            _tasksServiceExecutor = executeOnTaskService;
            _systemEventServiceExecutor = executeOnEventService;
            _asyncCustomerProvider = getBrandIdAndShortName;
            _taskFactory = createWorkflowTask;
            _tasksToWatch = tasksToRun;
            _options = options;

            // For example, tasksToRun ["A","B"] gives the Name "A, B", which becomes the
            // WorkersCount key.
            Name = String.Join(", ", _tasksToWatch);

            // The private constructor chains here, so spawned workers are counted as well. The
            // first worker for a name stores 1, and later ones add 1 each.
            WorkersCount.AddOrUpdate(Name, 1, (key, value) => value + 1);
        }

        private TaskAsyncWorker(
            int intervalMs,
            Action<Action<ITasksService>> tasksServiceExecutor,
            Action<Action<ISystemEventService>> systemEventServiceExecutor,
            Func<int, Task<(int, string)>> asyncCustomerProvider,
            Func<TaskEntry, AsyncWorkflowTask> taskFactory,
            string[] tasksToWatch,
            TaskWorkerOptions options,
            int[] lowPriorityCustomers) : this(intervalMs, tasksServiceExecutor, systemEventServiceExecutor, asyncCustomerProvider, taskFactory, tasksToWatch, options)
        {
            // Distinct drops repeated ids that build up when a batch's customer ids are joined to
            // the existing list.
            _lowPriorityCustomers = lowPriorityCustomers?.Distinct().ToArray() ?? null;
        }

        public override async Task RunAsync(CancellationToken token)
        {
            // The readiness message is logged only after the base run returns.
            await base.RunAsync(token);

            WorkflowsEventSource.Log.TaskWorkerReadyWithOptions(Name, IntervalMs / 1000, _options.ToString());
        }

        /// <summary>
        /// Entry point for spawned workers. It runs any inherited entries first, then enters the
        /// normal polling loop with the given token.
        /// </summary>
        public async Task RunAsync(TaskEntry[] runImmediatelly, CancellationToken token)
        {
            // Logs the count for this Name and the total summed across all names.
            WorkflowsEventSource.Log.AdditionalTaskWorkerAdded(Name, WorkersCount[Name], WorkersCount.Sum(x => x.Value), String.Join(",", _lowPriorityCustomers));

            if (runImmediatelly?.Any() == true)
            {
                await RunTasksAsync(runImmediatelly);
            }

            await base.RunAsync(token);
        }

        /// <summary>
        /// Runs one entry end to end. It resolves the customer and sets claims, marks the entry
        /// running, executes it, and records completion or failure. The finally block then always
        /// clears brand ids, logs the finish and cleans up the created task.
        /// </summary>
        internal async Task RunTaskAsync(TaskEntry taskInfo)
        {
            if (taskInfo == null)
            {
                return;
            }

            using (var tracker = new TaskTracker(_systemEventServiceExecutor, _options.LoggedTasks))
            {
                bool postponedTask = false;
                WorkflowTaskResult taskResult = null;
                AsyncWorkflowTask task = null;
                try
                {
                    // The claims go on Thread.CurrentPrincipal, so they must be set before the
                    // workflow task is created and executed on this flow.
                    Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(taskInfo.CustomerId);
                    Thread.CurrentPrincipal.EnsureUserNameForService(taskInfo.UserName);

                    var customer = await GetCustomerAsync(taskInfo.CustomerId).ConfigureAwait(false);
                    // Customer id 0 counts as a valid non-customer request and goes on to run.
                    // GetCustomerAsync returns null for it, which is why it is tested before the
                    // null check.
                    if (taskInfo.CustomerId == 0)
                    {
                        tracker.NonCustomerRequest(taskInfo);
                    }
                    else if (customer != null)
                    {
                        Thread.CurrentPrincipal.EnsureBrandIdsForService(new[] { customer.Value.CustomerId });
                        Thread.CurrentPrincipal.EnsureCustomerShortNameClaimForService(customer.Value.ShortName);
                    }
                    else
                    {
                        // A non-zero id that cannot be resolved is rescheduled after
                        // CustomerDoesNotExistDelay instead of failing. The postponed flag keeps
                        // the finally block from deleting the entry.
                        _tasksServiceExecutor(tasksService =>
                        {
                            tasksService.Reset(taskInfo.Id, DateTimeOffset.UtcNow.Add(_options.CustomerDoesNotExistDelay));
                        });

                        tracker.Postponed(taskInfo);

                        postponedTask = true;

                        return;
                    }

                    tracker.Start(taskInfo);

                    // SetRunning returns the start time. If it returns none, the entry is not
                    // executed, but the finally block still deletes it unless its name is in
                    // ResultKeptTasks.
                    _tasksServiceExecutor(tasksService =>
                    {
                        taskInfo.Started = tasksService.SetRunning(taskInfo.Id);
                    });

                    if (taskInfo.Started.HasValue)
                    {
                        if (taskInfo.Started.HasValue)
                        {
                            taskInfo.Status = TaskStatus.Running;
                        }

                        task = _taskFactory(taskInfo);

                        // CancellationToken.None lets a started task run to completion even if the
                        // worker is being stopped.
                        taskResult = await task.ExecuteAsync(CancellationToken.None).ConfigureAwait(false);

                        tracker.Complete(taskInfo, taskResult?.Result);

                        _tasksServiceExecutor(tasksService =>
                        {
                            taskInfo.Completed = tasksService.SetCompleted(taskInfo.Id, taskResult?.Result);
                        });
                    }
                }
                catch (Exception exception)
                {
                    // The tracker runs before SetFailed, so the failure event reports the
                    // Completed value from before the failure was stored.
                    tracker.Failed(taskInfo, exception);

                    _tasksServiceExecutor(tasksService =>
                    {
                        taskInfo.Completed = tasksService.SetFailed(taskInfo.Id, exception.ToString());
                    });
                }
                finally
                {
                    // Resets brand ids on the current principal so they do not carry over into the
                    // next entry processed on this flow.
                    Thread.CurrentPrincipal.EnsureBrandIdsForService(new int[0]);

                    tracker.Finished(taskInfo, taskResult?.Result);

                    // Entries whose names are in ResultKeptTasks stay in the store with their
                    // result. Postponed entries also stay so they can run at their new time.
                    if (!_options.ResultKeptTasks.Contains(taskInfo.Name) && !postponedTask)
                    {
                        _tasksServiceExecutor(tasksService =>
                        {
                            tasksService.Delete(taskInfo);
                        });
                    }

                    if (task != null)
                    {
                        await task
                            .CleanUpAsync(CancellationToken.None)
                            .ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Decrements this Name's counter, storing 0 if the name is absent. It also cancels any
        /// pending extra-worker timer, and that cancelled token also reaches a worker already
        /// spawned from it.
        /// </summary>
        protected override Task DoCleanUpAsync()
        {
            var newValue = WorkersCount.AddOrUpdate(Name, 0, (key, value) => value - 1);

            WorkflowsEventSource.Log.AdditionalTaskWorkerStopped(Name, newValue, WorkersCount.Sum(x => x.Value));

            countedWorkerCancellationTokenSource?.Cancel();
            countedWorkerCancellationTokenSource = null;

            return base.DoCleanUpAsync();
        }

        /// <summary>
        /// Non-null while an extra-worker timer is armed or its spawned worker is active. A
        /// cancelled or null value allows a new timer to be armed.
        /// </summary>
        private CancellationTokenSource countedWorkerCancellationTokenSource = null;

        /// <summary>
        /// Fetches up to BatchSize entries. A full batch arms at most one timer. If batches keep
        /// coming back full for MaximalWorkRunTime, the timer starts an additional worker. A short
        /// batch cancels the timer first.
        /// </summary>
        protected override async Task DoWorkAsync(CancellationToken token)
        {
            var tasksBatch = Array.Empty<TaskEntry>();

            _tasksServiceExecutor(tasksService =>
            {
                tasksBatch = tasksService.GetTasksForExecution(_tasksToWatch, _options.BatchSize, _lowPriorityCustomers);
            });

            // A batch exactly BatchSize long signals that more work is probably waiting. With
            // BatchSize 50, 50 entries arm the timer and 49 cancel it.
            if (tasksBatch.Length == _options.BatchSize)
            {
                if (countedWorkerCancellationTokenSource?.IsCancellationRequested ?? true)
                {
                    // The limit is checked when the timer is armed, not when it fires.
                    if (WorkersCount[Name] < _options.MaximalNumberOfWorkersPerType)
                    {
                        countedWorkerCancellationTokenSource = new CancellationTokenSource();

                        // The continuation runs only if the delay finishes uncancelled. The
                        // spawned worker is not awaited and receives this same token, so a later
                        // short batch or cleanup here also cancels it.
                        Task.Delay(_options.MaximalWorkRunTime, countedWorkerCancellationTokenSource.Token)
                            .ContinueWith(task =>
                            {
                                WorkflowsEventSource.Log.TooManyTasksInQueueAddingAdditionalWorker(Name);

                                var workerInterval = IntervalMs;

                                new TaskAsyncWorker(
                                workerInterval,
                                _tasksServiceExecutor,
                                _systemEventServiceExecutor,
                                _asyncCustomerProvider,
                                _taskFactory,
                                _tasksToWatch,
                                _options,
                                tasksBatch.Select(x => x.CustomerId).Concat(_lowPriorityCustomers ?? Array.Empty<int>()).ToArray())
                                .RunAsync(Array.Empty<TaskEntry>(), countedWorkerCancellationTokenSource.Token);
                            }
                            , countedWorkerCancellationTokenSource.Token
                            , TaskContinuationOptions.OnlyOnRanToCompletion
                            , TaskScheduler.Current);
                    }
                    else
                    {
                        WorkflowsEventSource.Log.MaximumNumberOfWorkersReachedCannotAddNewOne(Name);
                    }
                }
            }
            else if (tasksBatch.Length < _options.BatchSize)
            {
                countedWorkerCancellationTokenSource?.Cancel();
            }

            await RunTasksAsync(tasksBatch).ConfigureAwait(false);
        }

        /// <summary>
        /// Watchdog for one batch. If the batch is still running after MaximalWorkRunTime, it moves
        /// every entry still queued to a new worker, which runs them immediately. If the worker
        /// limit is reached, it logs and waits another full period instead.
        /// </summary>
        private Task WatchWorkRunTimeForQueueAsync(
            ConcurrentQueue<TaskEntry> queue,
            Func<int> currentTaskEntryCustomerIdProvider,
            CancellationToken token)
        {
            return Task.Delay(_options.MaximalWorkRunTime, token)
                .ContinueWith(task =>
                {
                    if (WorkersCount[Name] < _options.MaximalNumberOfWorkersPerType)
                    {
                        WorkflowsEventSource.Log.ProcessingOfTasksTakingTooLongAddingAdditionalWorker(Name);

                        var remainingTaskEntries = new List<TaskEntry>();

                        // Both the batch loop and this drain dequeue from the same
                        // ConcurrentQueue, so each entry is taken by exactly one of them.
                        while (queue.TryDequeue(out var pendingTask))
                        {
                            remainingTaskEntries.Add(pendingTask);
                        }

                        var workerInterval = IntervalMs;

                        new TaskAsyncWorker(
                            workerInterval,
                            _tasksServiceExecutor,
                            _systemEventServiceExecutor,
                            _asyncCustomerProvider,
                            _taskFactory,
                            _tasksToWatch,
                            _options,
                            (_lowPriorityCustomers ?? Array.Empty<int>()).Concat(new[] { currentTaskEntryCustomerIdProvider() }).ToArray())
                            .RunAsync(remainingTaskEntries.ToArray(), token);
                    }
                    else
                    {
                        WorkflowsEventSource.Log.MaximumNumberOfWorkersReachedCannotAddNewOne(Name);

                        // Re-arms itself without awaiting, using the same queue and token, so it
                        // checks again after another MaximalWorkRunTime.
                        WatchWorkRunTimeForQueueAsync(queue, currentTaskEntryCustomerIdProvider, token);
                    }
                }
                    , token
                    , TaskContinuationOptions.OnlyOnRanToCompletion
                    , TaskScheduler.Current);
        }

        private async Task RunTasksAsync(TaskEntry[] tasksBatch)
        {
            TaskEntry currentTaskEntry = null;
            var timedWorkerCancellationTokenSource = new CancellationTokenSource();
            var queue = new ConcurrentQueue<TaskEntry>(tasksBatch);
            // The watchdog is started without being awaited. The lambda reads currentTaskEntry
            // when the watchdog fires, not when it is created.
            WatchWorkRunTimeForQueueAsync(queue, () => currentTaskEntry?.CustomerId ?? -1, timedWorkerCancellationTokenSource.Token);
            try
            {
                DateTimeOffset? scheduledTime = null;
                while (queue.TryDequeue(out currentTaskEntry))
                {
                    // Names listed in ConcurrentCustomerTasks skip the conflict check and always
                    // run.
                    if (!_options.ConcurrentCustomerTasks.Contains(currentTaskEntry.Name))
                    {
                        bool isOfTypeRunning = false;
                        _tasksServiceExecutor(tasksService =>
                        {
                            // Passes the current id and every still-queued id. The final argument
                            // tells the service whether the check spans customers.
                            isOfTypeRunning = tasksService.IsOfTypeRunningOrReady(
                                currentTaskEntry,
                                _options.NonConcurrentCustomerTasks.TryGetValue(currentTaskEntry.Name, out var value)
                                    ? value
                                    : Array.Empty<string>(),
                                new List<Guid>() { currentTaskEntry.Id }.Concat(queue.Select(x => x.Id)).ToArray(),
                                _options.CrossCustomerTasks.Contains(currentTaskEntry.Name));
                        });
                        if (isOfTypeRunning)
                        {
                            // One random time is shared by a run of consecutive postponed entries
                            // and cleared once an entry runs. For example, a ConcurrentTaskDelay
                            // of 10 s gives Next(100), which delays by 0 to 99 seconds.
                            scheduledTime = scheduledTime ?? DateTimeOffset.UtcNow + TimeSpan.FromSeconds(RandomGenerator.Next((int)(_options.ConcurrentTaskDelay.TotalSeconds * _options.ConcurrentTaskDelay.TotalSeconds)));

                            _tasksServiceExecutor(tasksService =>
                            {
                                tasksService.Reset(currentTaskEntry.Id, scheduledTime);
                            });

                            WorkflowsEventSource.Log.TaskPostponed(currentTaskEntry, scheduledTime.Value);

                            continue;
                        }
                    }

                    scheduledTime = null;
                    await RunTaskAsync(currentTaskEntry).ConfigureAwait(false);
                }

                // A non-empty batch sets the base-class value to 0, and an empty one sets it to
                // null.
                IntervalMsPartial = tasksBatch.Any() ? 0 : (int?)null;
            }
            finally
            {
                // Cancelling stops a pending watchdog from spawning a worker after the batch has
                // finished.
                timedWorkerCancellationTokenSource.Cancel();
                timedWorkerCancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Checks the cache first, so a cached id never reaches the provider. Ids below 1 return
        /// null without a lookup.
        /// </summary>
        private async Task<(int CustomerId, string ShortName)?> GetCustomerAsync(int customerId)
        {
            if (CustomerCache.TryGetValue(customerId, out var cached))
            {
                return cached;
            }

            if (customerId < 1)
            {
                return null;
            }

            (int, string) customer;

            try
            {
                customer = await _asyncCustomerProvider(customerId).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }

            // GetOrAdd means that when two lookups of one id race, both return whichever value was
            // stored first.
            return CustomerCache.GetOrAdd(customerId, customer);
        }

        #region TaskTracker

        /// <summary>
        /// One instance is created for each RunTaskAsync call and disposed at its end. Start stores
        /// the telemetry operation that Complete, Failed and Dispose then use.
        /// </summary>
        private sealed class TaskTracker : IDisposable
        {
            private const string Module = "Infrastructure";
            private readonly Action<Action<ISystemEventService>> _systemEventServiceExecutor;
            private readonly HashSet<string> _loggedTasks;

            /// <summary>
            /// Built once per process in a thread-safe way. It stays null when Application Insights
            /// is not configured or background task tracking is off, so every use goes through
            /// null-conditional calls.
            /// </summary>
            private static readonly Lazy<IApplicationInsightsOperationTelemetryClient> _applicationInsightsOperationTelemetryClientLazy = new Lazy<IApplicationInsightsOperationTelemetryClient>(() =>
            {
                if (!ApplicationInsightsSettings.Instance.IsConfigured ||
                    !ApplicationInsightsSettings.Instance.TrackBackgroundTasks)
                {
                    return null;
                }

                return new ApplicationInsightsOperationTelemetryClient();
            }, true);

            private IApplicationInsightsOperationTelemetryClient Insights => _applicationInsightsOperationTelemetryClientLazy.Value;

            private IApplicationInsightsOperation _insightsOperation;

            public TaskTracker(Action<Action<ISystemEventService>> systemEventServiceExecutor, HashSet<string> loggedTasks)
            {
                _systemEventServiceExecutor = systemEventServiceExecutor;
                _loggedTasks = loggedTasks;
            }

            public TaskTracker Start(TaskEntry taskEntry)
            {
                WorkflowsEventSource.Log.TaskStarted(taskEntry);
                // The parameter attached to telemetry comes from GetParameterWithoutSecrets, not
                // from the raw entry.
                _insightsOperation = Insights?.StartOperation(
                    $"[TASK] {taskEntry.Name}",
                    taskEntry.Name,
                    new Dictionary<string, string>
                    {
                        { "x-selvovel-telemetry_type", "aps-background-task" },
                        { "x-selvovel-customer_id", taskEntry.CustomerId.ToString() },
                        { "x-selvovel-user_name", taskEntry.UserName },
                        { "x-selvovel-operation-parameter", GetParameterWithoutSecrets(taskEntry) }
                    });

                return this;
            }

            public TaskTracker NonCustomerRequest(TaskEntry taskEntry)
            {
                WorkflowsEventSource.Log.NonCustomerRequestStarted(taskEntry.Name, GetParameterWithoutSecrets(taskEntry));

                return this;
            }

            public TaskTracker Postponed(TaskEntry taskEntry)
            {
                WorkflowsEventSource.Log.TaskProcessingPosponed(taskEntry.Name, GetParameterWithoutSecrets(taskEntry)?.ToString(), taskEntry.CustomerId);

                return this;
            }

            public TaskTracker Complete(TaskEntry taskEntry, string taskResult)
            {
                CreateResultEventIfRequired(taskEntry, taskResult);

                _insightsOperation
                    ?.Success(taskResult)
                    ?.TrackMessage($"Completed with result: {taskResult}");

                return this;
            }

            public TaskTracker Failed(TaskEntry taskEntry, Exception exception)
            {
                WorkflowsEventSource.Log.Failure(exception);

                // Each failure stores a Critical SystemFailure event that includes the full
                // exception text.
                var failureEvent = SystemEvent.CreateSystemInfoEvent(
                    EventCategory.SystemFailure,
                    Module, taskEntry.Name, string.Empty,
                    $"Created: {taskEntry.Created}, Completed: {taskEntry.Completed}, Status: {taskEntry.Status}, Exception: {exception} ",
                    taskEntry.UserName, null);

                failureEvent.Severity = EventSeverity.Critical;

                _systemEventServiceExecutor(systemEventService =>
                {
                    systemEventService.Insert(failureEvent);
                });

                _insightsOperation
                    ?.TrackException(exception)
                    ?.Failed(exception.Message);

                return this;
            }

            public TaskTracker Finished(TaskEntry taskEntry, string taskResult)
            {
                WorkflowsEventSource.Log.TaskFinished(taskEntry, taskResult);

                return this;
            }

            private void CreateResultEventIfRequired(TaskEntry taskInfo, string taskResult)
            {
                // Only names listed in LoggedTasks produce an APSAdmin result event.
                if (_loggedTasks.Contains(taskInfo.Name))
                {
                    _systemEventServiceExecutor(systemEventService =>
                    {
                        systemEventService.Insert(SystemEvent.CreateSystemInfoEvent(
                            EventCategory.APSAdmin,
                            Module,
                            taskInfo.Name,
                            string.Empty,
                            $"Param: {GetParameterWithoutSecrets(taskInfo)}, Created: {taskInfo.Created}, Result: {taskResult}",
                            taskInfo.UserName,
                            null));
                    });
                }
            }

            /// <summary>
            /// Returns null for a missing parameter. For the three export task names, the parameter
            /// is passed through HashFields with the Secret, ApexClientId and ApexSecret field
            /// names. Any other task's parameter is returned unchanged.
            /// </summary>
            private static string GetParameterWithoutSecrets(TaskEntry taskEntry)
            {
                if (taskEntry.Parameter == null)
                {
                    return null;
                }

                if (taskEntry.Name == RunnableTasks.ExportQuery.ToString() ||
                    taskEntry.Name == RunnableTasks.ExportJdaInventory.ToString() ||
                    taskEntry.Name == RunnableTasks.ExportZebraInventory.ToString())
                {
                    return taskEntry.Parameter.HashFields("Secret", "ApexClientId", "ApexSecret");
                }

                return taskEntry.Parameter;
            }

            public void Dispose()
            {
                // Start is skipped on the postponed path, so the operation can still be null here.
                _insightsOperation?.Dispose();
            }
        }

        #endregion
    }
}
