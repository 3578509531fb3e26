/*
 * Runs and maintains the background task processing for daily-use synchronization. The static
 * constructor sets process-wide retry rules for workflow commands. StartWorkerAsync builds a task
 * container and runs two polling TaskAsyncWorker loops that share local helper functions, each
 * opening its own lifetime scope. EnsureSynchronizationTasksAsync queues matching-items, policy
 * and per-device synchronization tasks, spreading cloud start times by customer and device.
 * RemoveNotProcessedTasks deletes leftover task rows and retries itself on failure. Each of the
 * last two gathers its progress into one StringBuilder and writes it as a single entry to
 * StockEventSource.DailyUseInstanceLog.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using EntityFramework.DynamicFilters;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.AccessControl.DailyUse.Data;
using Eldatix.TorvaNia.AccessControl.Proxies;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Application.Workflows.Workers;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Tasks.Contracts;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;
using Eldatix.TorvaNia.Workflows.Commands;
using static Eldatix.TorvaNia.Security.UserExtensions;
using static Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks.TaskServiceExtensions;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    public partial class DailyUseTasksWorkerRunner
    {
        /// <summary>
        /// Runs once, before the first use of any static member of this class. It assigns static
        /// members of RetrySuccessorHandlerCommand, so the values apply to every use of that
        /// command in the process, not only to the workers started here.
        /// </summary>
        static DailyUseTasksWorkerRunner()
        {
            // Exception types treated as retryable: JSON parse errors, unsupported HTTP media
            // types, and Entity Framework update failures. DbUpdateConcurrencyException derives
            // from DbUpdateException, so listing both is only explicit.
            RetrySuccessorHandlerCommand.DefaultExceptionTypesToHandle = new[]
                                                                         {
                                                                             typeof(JsonReaderException),
                                                                             typeof(UnsupportedMediaTypeException),
                                                                             typeof(DbUpdateConcurrencyException),
                                                                             typeof(DbUpdateException)
                                                                         };
            // Each retry is logged with the command type name, the full exception text, the
            // attempt number and the delay as text.
            RetrySuccessorHandlerCommand.OnRetry = info => StockEventSource.DailyUseInstanceLog.RetryingSynchronizationWorkflowCommand(info.Type.Name, 
                                                                                                                                             info.Exception.ToString(),
                                                                                                                                             info.RetryNumber,
                                                                                                                                             info.Delay.ToString());
        }

        /// <summary>
        /// Services come from two containers. workflowContainer supplies the workflow-side
        /// services. A new daily-use task container supplies the date service, the client
        /// factories, and the per-scope task and event services. The returned task ends only when
        /// both workers end.
        /// </summary>
        public static Task StartWorkerAsync(IContainer workflowContainer, CancellationToken token)
        {
            // The local functions below capture this container, and each of their calls begins a
            // fresh lifetime scope from it.
            var container = DailyUseTaskContainerBuilder.Build(isPerRequest: false);

            // The configured interval is truncated to whole milliseconds, e.g. 10 seconds becomes
            // 10000.
            var workerInterval = (int)ApplicationConfiguration.TasksInterval.TotalMilliseconds;

            var dateTimeService = container.Resolve<IDateTimeService>();
            var synchronizationWorkerFactory = workflowContainer.Resolve<ISynchronizationWorkerFactory>();
            var deviceVerificationService = workflowContainer.Resolve<IDeviceVerificationService>();
            var workflowFactory = workflowContainer.Resolve<IWorkflowFactory>();
            var synchronizationHttpClient = workflowContainer.Resolve<ISynchronizationHttpClient>();
            var stockAdministrationClientFactory = container.Resolve<IStockAdministrationClientFactory>();
            var administrationAccessControlClientFactory = container.Resolve<IAccessControlClientFactory>();

            var generalTasksToSchedule = new[]
                                       {
                                           RunnableTasks.SynchronizeTask.ToString(),
                                           RunnableTasks.SynchronizeMatchingItems.ToString(),
                                           RunnableTasks.SendEmailTask.ToString(),
                                           RunnableTasks.SynchronizePolicies.ToString()
                                       };

            var changeTasksToSchedule = new[] { RunnableTasks.SynchronizeChanges.ToString() };

            // On-premise and cloud installations read separate concurrency settings. This count
            // caps the workers per task type in both loops.
            var workersCount = ConnectivitySettings.Instance.IsOnPremise
                                   ? ScalabilitySettings.Instance.ConcurrentSynchronizationCount
                                   : ScalabilitySettings.Instance.ConcurrentCloudDevicesSynchronizationCount;
            // Batch size is half the worker count, rounded down, at least 1, and capped at
            // Int16.MaxValue so Convert.ToInt16 cannot overflow. The float cast avoids integer
            // division. Examples: 5 workers give floor(2.5) = 2, and 1 worker gives floor(0.5) =
            // 0, which is raised to 1.
            var batchSize = Convert.ToInt16(Math.Min(Math.Max(1, Math.Floor((float)workersCount / 2)), Int16.MaxValue));
            // Resolves ITasksService in its own lifetime scope and disposes it once the action
            // returns. InstantHandle marks that the delegate runs before this call ends, so
            // callers must not keep the service instance.
            void ExecuteOnTasksService([InstantHandle] Action<ITasksService> action)
            {
                using (var lifeScope = container.BeginLifetimeScope())
                {
                    var tasksService = lifeScope.Resolve<ITasksService>();
                    action(tasksService);
                }
            }

            // Same scoped pattern as ExecuteOnTasksService, but for the system event service.
            void ExecuteOnEventService([InstantHandle] Action<Events.Contracts.Services.ISystemEventService> action)
            {
                using (var lifeScope = container.BeginLifetimeScope())
                {
                    var eventService = lifeScope.Resolve<Events.Contracts.Services.ISystemEventService>();
                    action(eventService);
                }
            }

            // On-premise, the brand id and short name come from local settings, falling back to 0
            // and an empty string when unset. In the cloud, a new access-control client fetches
            // the customer through GetCustomerAsync. ConfigureAwait(false) avoids resuming on a
            // captured context.
            async Task<(int BrandId, string ShortName)> GetCustomer(int customerId)
            {
                if (ConnectivitySettings.Instance.IsOnPremise)
                {
                    return (SecuritySettings.Instance.BrandId ?? 0, ConnectivitySettings.Instance.ShortName ?? string.Empty);
                }

                var administrationAccessControlClient = administrationAccessControlClientFactory.Create();
                var customer = await administrationAccessControlClient.GetCustomerAsync().ConfigureAwait(false);

                return (customer.BrandId, customer.ShortName);
            }

            // This worker polls at the full interval for the general tasks: synchronize, matching
            // items, email and policies. Both workers get the same NonConcurrentCustomerTasks map,
            // which pairs SynchronizeChanges and SynchronizeTask in both directions, so the
            // pairing is known whichever worker handles either type.
            var worker1 = new TaskAsyncWorker(
                intervalMs: workerInterval,
                executeOnTaskService: ExecuteOnTasksService,
                executeOnEventService: ExecuteOnEventService,
                getBrandIdAndShortName: GetCustomer,
                createWorkflowTask: task => CreateWorkflowTask(task, dateTimeService, synchronizationWorkerFactory, deviceVerificationService, workflowFactory, stockAdministrationClientFactory),
                tasksToRun: generalTasksToSchedule.ToArray(),
                new TaskWorkerOptions()
                {
                    BatchSize = batchSize,
                    ConcurrentTaskDelay = TimeSpan.FromMilliseconds(workerInterval),
                    MaximalNumberOfWorkersPerType = workersCount,
                    NonConcurrentCustomerTasks = new Dictionary<string, string[]>()
                                                  {
                                                      [RunnableTasks.SynchronizeChanges.ToString()] = new[]{ RunnableTasks.SynchronizeTask.ToString()},
                                                      [RunnableTasks.SynchronizeTask.ToString()] = new[]{ RunnableTasks.SynchronizeChanges.ToString()}
                                                  }
                });
            // This worker handles only SynchronizeChanges and polls twice as often. With integer
            // division, an interval of 10001 ms gives 5000 ms.
            var worker2 = new TaskAsyncWorker(
                intervalMs: workerInterval / 2,
                executeOnTaskService: ExecuteOnTasksService,
                executeOnEventService: ExecuteOnEventService,
                getBrandIdAndShortName: GetCustomer,
                createWorkflowTask: task => CreateWorkflowTask(task, dateTimeService, synchronizationWorkerFactory, deviceVerificationService, workflowFactory, stockAdministrationClientFactory),
                tasksToRun: changeTasksToSchedule.ToArray(),
                new TaskWorkerOptions()
                {
                    BatchSize = batchSize,
                    ConcurrentTaskDelay = TimeSpan.FromMilliseconds(workerInterval / 2),
                    MaximalNumberOfWorkersPerType = workersCount,
                    NonConcurrentCustomerTasks = new Dictionary<string, string[]>()
                                                  {
                                                      [RunnableTasks.SynchronizeChanges.ToString()] = new[]{ RunnableTasks.SynchronizeTask.ToString()},
                                                      [RunnableTasks.SynchronizeTask.ToString()] = new[]{ RunnableTasks.SynchronizeChanges.ToString()}
                                                  }
                });

            // Both loops share one cancellation token. If one loop faults, WhenAll still waits for
            // the other before reporting the fault.
            return Task.WhenAll(worker1.RunAsync(token), worker2.RunAsync(token));
        }

        /// <summary>
        /// All the work runs synchronously before the already-completed task is returned. Failures
        /// are caught and logged, never thrown to the caller.
        /// </summary>
        public static Task EnsureSynchronizationTasksAsync(CancellationToken cancellationToken)
        {
            // The leading newline starts the combined log entry on its own line.
            var resultBuilder = new StringBuilder(Environment.NewLine).AppendLineWithTime("Starting to ensure synchronization tasks");
            try
            {
                var container = DailyUseTaskContainerBuilder.Build(false);

                // Each task is added in its own lifetime scope. A primary-key violation means the
                // task already exists, and its id is read from the DbUpdateException when the
                // exception is of that type. Any other failure is logged and swallowed, so the
                // remaining customers and devices are still scheduled.
                void AddTask(Func<ITasksService, Guid> addTaskFunc, string logMessagePrefix)
                {
                    using (var lifeScope = container.BeginLifetimeScope())
                    {
                        var tasksService = lifeScope.Resolve<ITasksService>();

                        try
                        {
                            var taskId = addTaskFunc(tasksService);
                            resultBuilder.AppendLineWithTime($"{logMessagePrefix} synchronization scheduled (task = {taskId})");
                        }
                        catch (Exception ex) when (ex.IsPrimaryKeyConstraintsValidationException())
                        { 
                            resultBuilder.AppendLineWithTime(logMessagePrefix + " synchronization already scheduled (task = " + (ex as DbUpdateException)?.GetEntityId() + ")");
                        }
                        catch (Exception ex)
                        {
                            resultBuilder.AppendLineWithTime($"{logMessagePrefix} synchronization scheduling failed: {ex}");
                        }
                    }
                }

                // On-premise, this is only the configured customer. In the cloud, it reads every
                // non-deleted customer settings row. The CustomerId filter is disabled and its
                // parameter cleared so the query is not limited to one customer. AsEnumerable
                // moves the unwrapping of the nullable id into memory, after SQL has already
                // excluded null ids.
                IReadOnlyCollection<int> GetCustomerIds()
                {
                    if (ConnectivitySettings.Instance.IsOnPremise)
                    {
                        return new[] { SecuritySettings.Instance.CustomerId };
                    }

                    using (var lifeScope = container.BeginLifetimeScope())
                    {
                        using (var dbContext = lifeScope.Resolve<AccessControlDailyUseSynchronizationDbContext>())
                        {
                            dbContext.DisableFilter("CustomerId");
                            dbContext.SetFilterScopedParameterValue("CustomerId", (Func<object>)null);
                            return dbContext.Set<Eldatix.TorvaNia.AccessControl.CustomerSettingsView>()
                                                .Where(x => !x.IsDeleted && x.CustomerId != null)
                                                .Select(x => x.CustomerId)
                                                .AsEnumerable()
                                                .Select(x => x.Value)
                                                .ToArray();
                        }
                    }
                }

                // On-premise, this is the single configured device. In the cloud, it returns the
                // ids of the customer's non-deleted devices.
                IReadOnlyCollection<string> GetDeviceIds(int customerId)
                {
                    if (ConnectivitySettings.Instance.IsOnPremise)
                    {
                        return new[] { ConnectivitySettings.Instance.DeviceId };
                    }

                    using (var lifeScope = container.BeginLifetimeScope())
                    {
                        using (var dbContext = lifeScope.Resolve<IDailyUseSynchronizationDbContext>())
                        {
                            return dbContext.Set<Device>()
                                                .Where(x => x.CustomerId == customerId && !x.IsDeleted)
                                                .Select(x => x.Id)
                                                .ToArray();
                        }
                    }
                }

                // Matching items are scheduled in both modes, while policies are scheduled only
                // on-premise.
                AddTask(x => x.AddSynchronizeMatchingItemsTask(), "Matching items");
                if (ConnectivitySettings.Instance.IsOnPremise)
                {
                    AddTask(x => x.AddSynchronizePoliciesTask(), "Policies");
                }

                // Duplicate ids are removed and the rest sorted ascending, so each customer is
                // handled once, in a stable order.
                var customerIds = GetCustomerIds().Distinct().OrderBy(x => x);

                // Captured once, so every device uses the same base time for its offset.
                var now = DateTimeOffset.UtcNow;
                foreach (var customerId in customerIds)
                {
                    resultBuilder.AppendLineWithTime($"Scheduling synchronization tasks for customer '{customerId}'.");
                    // The customer claim is set on the thread principal before that customer's
                    // device query and task inserts run.
                    Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(customerId);
                    // The offset in minutes is the customer id modulo 5, e.g. customer 17 gives 2.
                    var scheduleTimeMinutes = customerId % TimeSpan.FromMinutes(5).TotalMinutes;

                    foreach (var deviceId in GetDeviceIds(customerId))
                    {
                        AddTask(x =>
                                {
                                    // Cloud start time is now, plus the customer's minute offset,
                                    // plus the device id hash modulo 60 as non-negative seconds.
                                    // Example: customer 17 with a device hash of -125 gives -125 %
                                    // 60 = -5, so 5 seconds, and the task starts at now plus 2 min
                                    // 5 s. On-premise tasks start at now.
                                    var deviceSynchronizationStartTime = !ConnectivitySettings.Instance.IsOnPremise
                                                                                            ? now.AddMinutes(scheduleTimeMinutes).AddSeconds(Math.Abs(deviceId.GetHashCode() % TimeSpan.FromMinutes(1).TotalSeconds))
                                                                                            : now;
                                    return x.AddSynchronizeTask(customerId, deviceId, scheduledTime: deviceSynchronizationStartTime);
                                },
                                $"{customerId}:{deviceId} device");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside AddTask, such as building the container or the customer query,
                // are appended without a timestamp. The finally block then logs everything
                // gathered so far.
                resultBuilder.AppendLine($"{ex}");
            }
            finally
            {
                StockEventSource.DailyUseInstanceLog.Info(resultBuilder.ToString());
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// retryNumber counts earlier failed attempts and is passed on by the recursive retry
        /// below.
        /// </summary>
        public static void RemoveNotProcessedTasks(int retryNumber = 0)
        {
            var resultBuilder = new StringBuilder(Environment.NewLine);
            // These are the same four names as the general worker's. SynchronizeChanges is matched
            // separately in the query.
            var taskNames = new[] { RunnableTasks.SynchronizeTask.ToString(), RunnableTasks.SynchronizeMatchingItems.ToString(), RunnableTasks.SendEmailTask.ToString(), RunnableTasks.SynchronizePolicies.ToString() };

            try
            {
                var stopwatch = Stopwatch.StartNew();
                resultBuilder.AppendLineWithTime("Starting to remove not processed tasks " + string.Join(", ", taskNames));

                var container = DailyUseTaskContainerBuilder.Build(isPerRequest: false);

                using (var scope = container.BeginLifetimeScope())
                {
                    var taskService = scope.Resolve<ITasksService>();
                    // && binds tighter than ||, so SynchronizeChanges entries are removed
                    // whatever their status, including Completed. The other listed names are
                    // removed only when not Completed.
                    var tasks = taskService.Get()
                                           .Where(x => x.Status != TorvaNia.Tasks.Contracts.TaskStatus.Completed && taskNames.Contains(x.Name)
                                                       || x.Name == RunnableTasks.SynchronizeChanges.ToString())
                                           .ToArray();
                    // Tasks are deleted one at a time through the service, with a log line before
                    // and after each deletion.
                    foreach (var task in tasks)
                    {
                        resultBuilder.AppendLineWithTime($"Found task {task.Id} with status '{task.Status}' and parameter {task.Parameter}");
                        taskService.Delete(task);
                        resultBuilder.AppendLineWithTime($"Task {task.Id} removed");
                    }

                    stopwatch.Stop();
                    resultBuilder.AppendLineWithTime($"Not processed tasks removal finished in {stopwatch.Elapsed}");
                }
            }
            catch (Exception ex)
            {
                // On failure, the method calls itself with the next retry number, up to retry
                // number 2, so the default argument allows three attempts in all. The exception of
                // a retried attempt is not written, but its finally block still logs that
                // attempt's partial lines. Only the last failure appends the error text.
                if (retryNumber < 2)
                {
                    RemoveNotProcessedTasks(retryNumber + 1);
                    return;
                }
                resultBuilder.AppendLineWithTime($"Error during removing not processed tasks: {ex}");
            }
            finally
            {
                // Runs on success, after a retry returns, and after the final error alike, so each
                // attempt writes one log entry.
                StockEventSource.DailyUseInstanceLog.Info(resultBuilder.ToString());
            }
        }
    }
}
