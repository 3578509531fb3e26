using System;
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;
using Microsoft.AspNet.SignalR.Client.Hubs;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Newtonsoft.Json.Linq;
using TorvaNia.Services.Tests;
using Xunit;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;

namespace Synchronization.Tests
{
    /// <summary>
    /// The shop-floor terminal's notification listener (063) fed as the administration hub feeds it: each message
    /// enters the SignalR client's hub proxy of 069's hub listener and runs through the proxy's handlers into the
    /// listener. The listener's tasks service is the terminal's DailyUseTasksService over in-memory repositories
    /// in place of the local database. The class runs alone: it sets the terminal's connectivity settings and reads
    /// the stock log, which other classes write to as well.
    /// </summary>
    [Collection(nameof(ShopFloorNotificationsListenerTests))]
    public sealed class ShopFloorNotificationsListenerTests : IDisposable
    {
        private const int CustomerId = 1;
        private const string DeviceId = "Stock.Device42";

        private readonly InMemoryTasksRepository _tasks = new InMemoryTasksRepository();
        private readonly Log _log = new Log();
        private readonly DailyUseNotificationsListener _listener;
        private readonly HubProxy _hubProxy;

        public ShopFloorNotificationsListenerTests()
        {
            ShopFloorServer.Start();
            ConnectivitySettings.Instance.IsOnPremise = true;
            ConnectivitySettings.Instance.DeviceId = DeviceId;
            ConnectivitySettings.Instance.AdministrationBaseUri = "http://127.0.0.1:1";
            SecuritySettings.Instance.CustomerId = CustomerId;

            _listener = new DailyUseNotificationsListener(new DailyUseWorkflowContainerBuilder().CreateContainer());

            var builder = new ContainerBuilder();
            builder.Register(_ => new DailyUseTasksService(_tasks, new InMemoryTaskResultsRepository(), new ProgressService(new InMemoryProgressRepository())))
                .As<ITasksService>();
            Field(_listener, "_tasksContainer").SetValue(_listener, builder.Build());

            // The hub connection and its proxy are set up before the connection is started; no hub answers here.
            _listener.StartListeningAsync(CancellationToken.None).Wait();
            var hubListener = Field(_listener, "_shopFloorNotificationsListener").GetValue(_listener);
            var deadline = DateTime.UtcNow.AddSeconds(3);
            while (_hubProxy == null && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(10);
                _hubProxy = (HubProxy)Field(hubListener, "_hubProxy").GetValue(hubListener);
            }
        }

        private static FieldInfo Field(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field;
                }
            }

            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// One message of the administration hub, as the hub connection hands it to the hub's proxy.
        /// </summary>
        private void Receive(string method, params object[] arguments) =>
            _hubProxy.InvokeEvent(method, arguments.Select(JToken.FromObject).ToList());

        [Fact]
        public void SynchronizationChangesOfThisDeviceQueueItsSynchronizeTaskAtOnce()
        {
            Receive("NotifySynchronizationChanges", CustomerId, DeviceId, 1L, 2L);

            var deadline = DateTime.UtcNow.AddSeconds(3);
            while (_tasks.Items.Count == 0 && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(10);
            }

            var task = Assert.Single(_tasks.Items);
            Assert.Equal(RunnableTasks.SynchronizeTask.ToString(), task.Name);
            Assert.Equal(CustomerId, task.CustomerId);
            Assert.Equal(DateTimeOffset.MinValue, task.Created);
            var parameters = JObject.Parse(task.Parameter);
            Assert.Equal((DeviceId, true, false), ((string)parameters["DeviceId"], (bool)parameters["ChangesOnly"], (bool)parameters["Force"]));
            Assert.Contains(_log.Events, x => x.EventId == 97 && (int)x.Payload[0] == CustomerId && (string)x.Payload[1] == DeviceId);
        }

        [Fact]
        public void ForcedSynchronizationsWithinTheWindowQueueOneForcedRunWithTheLastRequest()
        {
            // Each notice is handed on from a task of its own; the second follows once the first has reached the window.
            Receive("ForceSynchronization", CustomerId, DeviceId, "admin", false);
            Thread.Sleep(1000);
            Receive("ForceSynchronization", CustomerId, DeviceId, "ops", true);

            Thread.Sleep(500);
            Assert.Empty(_tasks.Items);
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (_tasks.Items.Count < 3 && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }

            Thread.Sleep(200);
            Assert.Equal(
                new[] { RunnableTasks.SynchronizeTask, RunnableTasks.SynchronizeMatchingItems, RunnableTasks.SynchronizePolicies }.Select(x => x.ToString()),
                _tasks.Items.Select(x => x.Name));
            var synchronize = _tasks.Items[0];
            var parameters = JObject.Parse(synchronize.Parameter);
            Assert.Equal(("ops", DeviceId, true, true), (synchronize.UserName, (string)parameters["DeviceId"], (bool)parameters["ChangesOnly"], (bool)parameters["Force"]));
        }

        [Fact]
        public void NotificationsForAnotherDeviceOrCustomerAreLoggedAndQueueNothing()
        {
            Receive("NotifySynchronizationChanges", CustomerId, "Stock.Device43", 1L, 2L);
            Receive("ForceSynchronization", CustomerId, "Stock.Device43", "admin", true);
            Receive("NotifyBeforeLock", 2, DeviceId, "admin");
            Receive("RequireOnlineConfirmation", CustomerId, "Stock.Device43", "admin");
            Receive("DemoToLiveTransationStarted", 2, "admin", 1);
            // On-premise, customer deletion is never run on the terminal, even for its own customer.
            Receive("DeleteCustomerStarted", CustomerId, "admin");

            Thread.Sleep(200);
            Assert.Empty(_tasks.Items);
            Assert.Equal(
                new[] { "NotifySynchronizationChanges", "ForceSynchronization", "NotifyBeforeLock", "RequireOnlineConfirmation", "DemoToLiveTransitionStarted", "DeleteCustomerStarted" },
                _log.Events.Where(x => x.EventId == 76).Select(x => (string)x.Payload[1]));
            Assert.DoesNotContain(_log.Events, x => x.EventId == 97);
        }

        [Fact]
        public void DemoToLiveTransitionWithoutATypeRunsTheTransitionWorkflow()
        {
            // The notice carries no transition type: the workflow runs as for a type that deletes nothing.
            Receive("DemoToLiveTransationStarted", CustomerId, "admin", JValue.CreateNull());

            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!_log.Events.Any(x => x.EventId == 2164) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }

            Assert.Equal(new[] { 2163, 2164 }, _log.Events.Where(x => x.EventId == 2163 || x.EventId == 2164).Select(x => x.EventId));
        }

        public void Dispose()
        {
            _listener.Dispose();
            _log.Dispose();
        }

        /// <summary>
        /// The terminal's stock log (its daily-use channel), as the program's log sinks receive it.
        /// </summary>
        [CollectionDefinition(nameof(ShopFloorNotificationsListenerTests), DisableParallelization = true)]
        public sealed class Alone
        {
        }

        private sealed class Log : IObserver<EventEntry>, IDisposable
        {
            private readonly ObservableEventListener _listener = new ObservableEventListener();
            private readonly ConcurrentQueue<EventEntry> _events = new ConcurrentQueue<EventEntry>();

            public Log()
            {
                _listener.EnableEvents(StockEventSource.DailyUseInstanceLog, EventLevel.Informational);
                _listener.Subscribe(this);
            }

            public EventEntry[] Events => _events.ToArray();

            public void OnNext(EventEntry value) => _events.Enqueue(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }

            public void Dispose() => _listener.Dispose();
        }
    }
}
