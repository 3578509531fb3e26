using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;
using TorvaNia.Services.Tests;
using Xunit;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;

namespace Synchronization.Tests
{
    /// <summary>
    /// The shop-floor terminal's queued tasks (063): the entries its scheduling queues, the tasks its worker runs
    /// for them, and the next run a standard synchronization queues.
    /// </summary>
    public class SfiTaskSchedulingTests
    {
        /// <summary>
        /// Fixed clock: Fakes.GetUtcNow returns it, so the scheduled times below can be compared
        /// exactly, e.g. Now plus 3 minutes is 10:03 UTC.
        /// </summary>
        private static readonly DateTimeOffset Now = new DateTimeOffset(2026, 3, 2, 10, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// The container's service writes into this repository, so the tests can read back every
        /// entry it queues.
        /// </summary>
        private readonly InMemoryTasksRepository _repository = new InMemoryTasksRepository();
        private readonly IContainer _container;

        public SfiTaskSchedulingTests()
        {
            var builder = new ContainerBuilder();
            // Registered with a lambda, so each resolve builds a new TasksService, but every one
            // of them shares the same repositories.
            builder.Register(_ => new TasksService(_repository, new InMemoryTaskResultsRepository(), new ProgressService(new InMemoryProgressRepository())))
                .As<ITasksService>();
            _container = builder.Build();
        }

        private ITasksService Tasks => _container.Resolve<ITasksService>();

        private static object Create(TaskEntry entry)
        {
            var fakes = new Fakes();
            // The one fake fills all three service arguments of the runner.
            return DailyUseTasksWorkerRunner.CreateWorkflowTask(entry, fakes, fakes, fakes, null, new StockAdministrationClientFactory());
        }

        [Fact]
        public void EachQueuedEntryIsRunByItsTaskAndDeviceEntriesKeepOneIdPerDevice()
        {
            using (new Principal(7))
            {
                var device42 = Tasks.AddSynchronizeTask(7, "Stock.Device42", "admin");
                var matchingItems = Tasks.AddSynchronizeMatchingItemsTask();
                var policies = Tasks.AddSynchronizePoliciesTask();

                // Resetting a device's task returns the id it already has, so each device keeps
                // one queued entry.
                Assert.Equal(device42, Tasks.ResetSynchronizeTask(7, "Stock.Device42", scheduledTime: Now));
                // Another device gets an entry of its own.
                Assert.NotEqual(device42, Tasks.AddSynchronizeTask(7, "Stock.Device43", "admin"));
                // A forced synchronization is queued as a separate entry, even for a device that
                // already has one.
                Assert.NotEqual(device42, Tasks.AddForcedSynchronizeTask(7, "Stock.Device42", "admin", false, Now));

                TaskEntry Entry(Guid id) => _repository.Items.First(x => x.Id == id);
                Assert.IsType<SynchronizeTask>(Create(Entry(device42)));
                Assert.IsType<SynchronizeMatchingItemsTask>(Create(Entry(matchingItems)));
                Assert.IsType<SynchronizePoliciesTask>(Create(Entry(policies)));
                // The matching items entry is not tied to a customer, so its CustomerId stays 0.
                Assert.Equal(0, Entry(matchingItems).CustomerId);
                // A name with no task mapped to it throws InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => Create(new TaskEntry { Name = "Unknown" }));
            }
        }

        [Fact]
        public async Task StandardSynchronizationQueuesItsNextRunAfterTheWorkersDelayOrTheRetryDelay()
        {
            async Task<TaskEntry[]> Run(DeviceSynchronizationResult verification)
            {
                // Cleared before each run, so the entries returned are only those that run queued.
                _repository.Items.Clear();
                using (new Principal(7))
                {
                    var fakes = new Fakes { Verification = verification };
                    var task = new SynchronizeTask(Guid.NewGuid(), "admin", "{\"DeviceId\":\"Stock.Device42\",\"ChangesOnly\":true}",
                        () => _container.BeginLifetimeScope(), fakes, fakes, fakes, new StockAdministrationClientFactory());
                    var result = await task.ExecuteAsync(CancellationToken.None);
                    // The repository is read only after clean-up, so an entry queued by either
                    // step is counted.
                    await task.CleanUpAsync(CancellationToken.None);
                    Assert.True(result.IsSuccess);
                    // The worker runs only when the device verification succeeds.
                    Assert.Equal(verification.IsSuccessStatusCode ? 1 : 0, fakes.Runs);
                    return _repository.Items.ToArray();
                }
            }

            var next = Assert.Single(await Run(DeviceSynchronizationResult.CreateSuccess()));
            // 10:00 plus the worker's 3 minute delay from CreateSynchronizationResult gives 10:03.
            Assert.Equal(Now.AddMinutes(3), next.Created);
            Assert.Equal(RunnableTasks.SynchronizeTask.ToString(), next.Name);
            Assert.Contains("\"DeviceId\":\"Stock.Device42\"", next.Parameter);

            // After a NotFound failure the worker does not run and the retry comes 5 minutes
            // later, at 10:05.
            Assert.Equal(Now.AddMinutes(5), Assert.Single(await Run(DeviceSynchronizationResult.CreateFailure("NotFound"))).Created);
            // A device that does not exist gets no next run.
            Assert.Empty(await Run(DeviceSynchronizationResult.CreateFailure("DeviceDoesNotExist")));
            // A successful verification that reports the device as deleted also gets no next run.
            Assert.Empty(await Run(DeviceSynchronizationResult.CreateSuccess(new DeviceVerificationResponseMessage("DeviceIsDeleted"))));
        }

        /// <summary>
        /// One object plays clock, worker factory, worker and verification service, so a test sets
        /// the verification and reads the run count in one place.
        /// </summary>
        private sealed class Fakes : IDateTimeService, ISynchronizationWorkerFactory, ISynchronizationWorker, IDeviceVerificationService
        {
            public DeviceSynchronizationResult Verification { get; set; } = DeviceSynchronizationResult.CreateSuccess();

            public int Runs { get; private set; }

            public DateTimeOffset GetUtcNow() => Now;

            /// <summary>
            /// Every customer and device resolves to this same worker.
            /// </summary>
            public ISynchronizationWorker Get(int customerId, string deviceId) => this;

            public bool TryGet(int customerId, string deviceId, out ISynchronizationWorker worker)
            {
                worker = this;
                return true;
            }

            public SynchronizationResult RunImmediatelly(string deviceId, DateTimeOffset? lastSynchonization)
            {
                Runs++;
                return CreateSynchronizationResult();
            }

            public void CancelRun()
            {
            }

            public SynchronizationResult CreateSynchronizationResult() =>
                new SynchronizationResult { NextSynchronization = new NextSynchronizationParameters(TimeSpan.FromMinutes(3), 0) };

            public bool? InitialSynchronizationCompleted => true;

            public Task<DeviceSynchronizationResult> VerifyDeviceAsync(string deviceId) => System.Threading.Tasks.Task.FromResult(Verification);

            /// <summary>
            /// The members below throw, so a test fails if the task ever reaches them.
            /// </summary>
            public bool TryGetSynchronizationResult(int customerId, string deviceId, out DeviceSynchronizationResult synchronizationResult) =>
                throw new NotSupportedException();

            public bool TryGet(int customerId, string deviceId, out (DeviceSynchronizationResult SynchronizationResult, int TimeoutInMinutes) synchronizationResult) =>
                throw new NotSupportedException();

            public DeviceSynchronizationResult AddOrUpdate(int customerId, string deviceId, DeviceSynchronizationResult deviceSynchronizationResult) =>
                throw new NotSupportedException();

            /// <summary>
            /// Always yields addValue and never calls updateValueFactory.
            /// </summary>
            public (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes) AddOrUpdate(int customerId, string deviceId,
                (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes) addValue,
                Func<(int Id, string DeviceId), (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes), (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes)> updateValueFactory) =>
                addValue;
        }
    }
}
