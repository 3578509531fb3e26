using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Application.Workflows.Workers;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;
using TorvaNia.Services.Tests;
using Xunit;
using TaskStatus = Eldatix.TorvaNia.Tasks.Contracts.TaskStatus;

namespace Synchronization.Tests
{
    /// <summary>
    /// The task worker polling the tasks service (109's, over in-memory repositories) and running
    /// what is due.
    /// </summary>
    public class TaskWorkerTests
    {
        private readonly TaskQueue _repository = new TaskQueue();
        private readonly TasksService _tasks;

        public TaskWorkerTests()
        {
            _tasks = new TasksService(_repository, new InMemoryTaskResultsRepository(), new ProgressService(new InMemoryProgressRepository()));
        }

        private TaskAsyncWorker Worker(string name, Func<TaskEntry, AsyncWorkflowTask> createTask, Action<TaskWorkerOptions> configure = null)
        {
            // Keeping the result of this task is what lets the tests read Result once the task
            // ends.
            var options = new TaskWorkerOptions { ResultKeptTasks = { name } };
            configure?.Invoke(options);
            return new TaskAsyncWorker(
                intervalMs: 50,
                executeOnTaskService: action => { lock (_repository) action(_tasks); },
                executeOnEventService: action => { },
                getBrandIdAndShortName: id => id == 404 ? Task.FromException<(int, string)>(new InvalidOperationException("no customer")) : Task.FromResult((id, "c" + id)),
                createWorkflowTask: createTask,
                tasksToRun: new[] { name },
                options);
        }

        private TaskEntry WaitFor(Guid id, Func<TaskEntry, bool> condition)
        {
            // Polls up to 200 times at 50 ms, about ten seconds, before giving up with
            // TimeoutException.
            for (var i = 0; i < 200; i++)
            {
                lock (_repository)
                {
                    var entry = _repository.Items.Single(x => x.Id == id);
                    if (condition(entry)) return entry;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException();
        }

        [Fact]
        public async Task DueTaskRunsAndKeepsItsResult()
        {
            var cleanedUp = new TaskCompletionSource<bool>();
            var id = _tasks.CreateTask("WorkerJob", "p1", "anna", 7);
            using (var stop = new CancellationTokenSource())
            {
                await Worker("WorkerJob", entry => new Job(entry, () => WorkflowTaskResult.Successful("done " + entry.Parameter), cleanedUp)).RunAsync(stop.Token);

                var done = WaitFor(id, x => x.Status == TaskStatus.Completed);
                Assert.Equal("done p1", done.Result);
                Assert.True(await cleanedUp.Task);
                stop.Cancel();
            }
        }

        [Fact]
        public async Task CustomerTaskWithAnEmptySecretRuns()
        {
            var cleanedUp = new TaskCompletionSource<bool>();
            var id = _tasks.CreateTask("AddCustomer", "{\"Id\":7,\"Secret\":\"\"}", "anna", 7);
            using (var stop = new CancellationTokenSource())
            {
                await Worker("AddCustomer", entry => new Job(entry, () => WorkflowTaskResult.Successful("added"), cleanedUp)).RunAsync(stop.Token);

                // Waiting for Exception as well ends the wait at once on a failure, so the Result
                // assert fails instead of a timeout.
                Assert.Equal("added", WaitFor(id, x => x.Status == TaskStatus.Completed || x.Status == TaskStatus.Exception).Result);
                stop.Cancel();
            }
        }

        [Fact]
        public async Task FailedTaskIsMarkedAndStillCleanedUp()
        {
            var cleanedUp = new TaskCompletionSource<bool>();
            var id = _tasks.CreateTask("WorkerFailingJob", null, "anna", 7);
            using (var stop = new CancellationTokenSource())
            {
                await Worker("WorkerFailingJob", entry => new Job(entry, () => throw new InvalidOperationException("broken"), cleanedUp)).RunAsync(stop.Token);

                // The exception's message ends up in the task's Result.
                Assert.Contains("broken", WaitFor(id, x => x.Status == TaskStatus.Exception).Result);
                // Clean-up runs even though the work threw.
                Assert.True(await cleanedUp.Task);
                stop.Cancel();
            }
        }

        [Fact]
        public async Task TaskIsPostponedForAnUnknownCustomerOrARunningConflict()
        {
            // Customer 404 has no brand lookup, so this entry is expected to be postponed.
            var unknown = _tasks.CreateTask("WorkerPostponed", null, "anna", 404);
            var running = _tasks.CreateTask("WorkerBlocker", null, "anna", 7);
            _tasks.SetRunning(running);
            // Same customer as the running WorkerBlocker, which the options below declare
            // non-concurrent with this task.
            var blocked = _tasks.CreateTask("WorkerPostponed", null, "anna", 7);
            var created = 0;
            var before = DateTimeOffset.UtcNow;

            using (var stop = new CancellationTokenSource())
            {
                // The factory returns null and counts its calls, and neither postponed task may
                // reach it.
                await Worker("WorkerPostponed", entry => { Interlocked.Increment(ref created); return null; }, options =>
                {
                    options.NonConcurrentCustomerTasks["WorkerPostponed"] = new[] { "WorkerBlocker" };
                    options.ConcurrentTaskDelay = TimeSpan.FromSeconds(3);
                }).RunAsync(stop.Token);

                // Postponing an unknown customer moves Created more than 30 minutes ahead and
                // leaves the entry New.
                var later = WaitFor(unknown, x => x.Created > before.AddMinutes(30));
                Assert.Equal(TaskStatus.New, later.Status);
                // A conflict postpones by about ConcurrentTaskDelay, 3 seconds, with margin for
                // polling up to 9.
                Assert.True(WaitFor(blocked, x => x.Created > before).Created <= DateTimeOffset.UtcNow.AddSeconds(9));
                stop.Cancel();
            }

            Assert.Equal(0, created);
        }

        /// <summary>
        /// The task entries in memory, taken as 019's repository takes them (due New entries, oldest
        /// first, the low-priority customers' last, a missing list meaning none).
        /// </summary>
        private sealed class TaskQueue : ITasksRepository
        {
            public readonly List<TaskEntry> Items = new List<TaskEntry>();

            public void Add(TaskEntry entry) => Items.Add(entry);

            /// <summary>
            /// Entries are changed in place, so there is nothing to write back.
            /// </summary>
            public void Update(TaskEntry entry)
            {
            }

            public void Delete(TaskEntry entry) => Items.Remove(entry);

            public IQueryable<TaskEntry> Get() => Items.AsQueryable();

            /// <summary>
            /// Only New entries of the given names whose Created lies in the past are taken, so a
            /// postponed entry waits. They are marked Processing at once, so the next poll skips
            /// them.
            /// </summary>
            public IEnumerable<TaskEntry> GetAsReady(string[] names, int count, params int[] lowPriorityCustomers)
            {
                var ready = Items.Where(x => names.Contains(x.Name) && x.Status == TaskStatus.New && x.Created < DateTimeOffset.UtcNow)
                    .OrderBy(x => lowPriorityCustomers?.Contains(x.CustomerId) == true ? 1 : 0).ThenBy(x => x.Created).Take(count).ToList();
                ready.ForEach(x => x.Status = TaskStatus.Processing);
                return ready;
            }

            public void ClearEntriesForCustomer(int customerId, Dictionary<string, string[]> tasksToClear, bool completedOnly)
            {
            }
        }

        private sealed class Job : AsyncWorkflowTask
        {
            private readonly Func<WorkflowTaskResult> _work;
            private readonly TaskCompletionSource<bool> _cleanedUp;

            public Job(TaskEntry entry, Func<WorkflowTaskResult> work, TaskCompletionSource<bool> cleanedUp)
                : base(entry.Id, entry.UserName, entry.Parameter)
            {
                _work = work;
                _cleanedUp = cleanedUp;
            }

            public override string Name => "Job";

            protected override Task<WorkflowTaskResult> DoWorkAsync(CancellationToken cancellationToken) => Task.FromResult(_work());

            protected override Task DoCleanUpAsync(CancellationToken cancellationToken)
            {
                // TrySetResult tolerates a second clean-up without throwing.
                _cleanedUp.TrySetResult(true);
                return Task.CompletedTask;
            }
        }
    }
}
