using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Infrastructure.Orchestration.Manager;
using Eldatix.TorvaNia.Infrastructure.Orchestration.Notification;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Integration;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.Integration;
using Newtonsoft.Json;
using Xunit;

namespace Synchronization.Tests
{
    /// <summary>
    /// The shop-floor terminal's Trajectory worker (063) fed through its notification client: which messages it takes,
    /// how a transaction is completed with the access-control user, and that the stock daily-use integration receives
    /// them one after another.
    /// </summary>
    public class TrajectoryNotificationsWorkerTests
    {
        [Fact]
        public async Task TransactionsOfTheTorvaNiaUserAndLowQuantitiesReachTheStockIntegrationInArrivalOrder()
        {
            var fakes = new Fakes();
            // The one Fakes object serves as orchestration manager, access-control client factory
            // and stock client factory.
            var worker = new TrajectoryNotificationsWorker(fakes, fakes, fakes);
            var run = worker.StartAsync(CancellationToken.None);

            // Only the transaction whose user name carries the TorvaNiaUser prefix is to be
            // completed and forwarded.
            var ownTransaction = fakes.Deliver("TrajectoryTransaction", new StockTrajectoryTransaction { Id = "T1", CustomerId = 7, UserName = "TorvaNiaUser jdoe" });
            var otherTransaction = fakes.Deliver("TrajectoryTransaction", new StockTrajectoryTransaction { Id = "T2", CustomerId = 7, UserName = "Operator" });
            var lowQuantity = fakes.Deliver(nameof(TrajectoryLowQuantityNotification), new TrajectoryLowQuantityNotification { CustomerId = 7, ProductSku = "SKU1", CurrentQty = 2 });
            // An unknown content type is neither completed nor forwarded.
            var unknown = fakes.Deliver("Other", new { });

            worker.Dispose();
            await run;

            // A message is completed only when it is taken, so the other transaction stays
            // uncompleted.
            Assert.Equal(new[] { true, false, true, false }, new[] { ownTransaction, otherTransaction, lowQuantity, unknown }.Select(x => x.Completed));
            Assert.Equal(new[] { "T1", "SKU1" }, fakes.Forwarded.Select(x => x is StockTrajectoryTransaction t ? t.Id : ((TrajectoryLowQuantityNotification)x).ProductSku));
            var user = ((StockTrajectoryTransaction)fakes.Forwarded[0]).UserInfo;
            Assert.Equal(("jdoe", "John", "Doe", "Operator"), (user.UserName, user.FirstName, user.LastName, user.Role));
            // Only the name after the prefix is looked up, and the other transaction's user is
            // never asked for.
            Assert.Equal(new[] { "jdoe" }, fakes.UsersAsked);
        }

        private sealed class Message : INotificationMessage
        {
            private readonly string _content;

            public Message(string contentType, string content)
            {
                ContentType = contentType;
                _content = content;
            }

            public string ContentType { get; }

            public bool Completed { get; private set; }

            /// <summary>
            /// The raw JSON string is cast, so any T other than string throws InvalidCastException.
            /// The worker therefore has to read the content as a string.
            /// </summary>
            public T GetContent<T>() => (T)(object)_content;

            public Task CompleteAsync()
            {
                Completed = true;
                return Task.CompletedTask;
            }
        }

        private sealed class Fakes : IOrchestrationManager, INotificationClient, IAccessControlDailyUseClientFactory, IAccessControlDailyUseClient,
            IStockDailyUseClientFactory, IStockDailyUseIntegrationClient
        {
            private readonly List<Func<INotificationMessage, CancellationToken, Task>> _handlers = new List<Func<INotificationMessage, CancellationToken, Task>>();

            public List<object> Forwarded { get; } = new List<object>();

            public List<string> UsersAsked { get; } = new List<string>();

            public Message Deliver(string contentType, object content)
            {
                // Each handler is waited on before returning. So each message is fully handled
                // before the next one is delivered, and Completed is final when Deliver returns.
                var message = new Message(contentType, JsonConvert.SerializeObject(content));
                foreach (var handler in _handlers)
                {
                    handler(message, CancellationToken.None).Wait();
                }

                return message;
            }

            public INotificationClient CreateNotificationClient(string subscriber = null) => this;

            public void Subscribe(Func<INotificationMessage, CancellationToken, Task> handler) => _handlers.Add(handler);

            public void Dispose()
            {
            }

            public IAccessControlDailyUseClient Create() => this;

            public Task<UserViewProxy> GetUserAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
            {
                UsersAsked.Add(name);
                // The proxy's Name becomes the user name, and its UserName and UserSurname become
                // the first and last names. Any other name gets null.
                return Task.FromResult(name == "jdoe" ? new UserViewProxy { Name = "jdoe", UserName = "John", UserSurname = "Doe", Role = "Operator" } : null);
            }

            /// <summary>
            /// Members the worker is not expected to use throw, so any call to them fails the test.
            /// </summary>
            public Task<SettingsView> GetSettingsAsync(CancellationToken cancellationToken = default(CancellationToken)) => throw new NotSupportedException();

            public Task<OneTimeCredentialProxy> CreateOneTimeAccessAsync(string key, int keyType) => throw new NotSupportedException();

            public Task<IEnumerable<UserViewProxy>> GetUsersAsync(CancellationToken cancellationToken = default(CancellationToken)) => throw new NotSupportedException();

            public Task<IEnumerable<UserGroupViewProxy>> GetUserGroupsAsync(CancellationToken cancellationToken = default(CancellationToken)) => throw new NotSupportedException();

            public StockDailyUseClient Create(string deviceId = null, string accessToken = null) => throw new NotSupportedException();

            public IStockDailyUseIntegrationClient CreateIntegrationClient() => this;

            public Task ConsumeTrajectoryTransactionAsync(StockTrajectoryTransaction transaction) => Forward(transaction);

            public Task ConsumeTrajectoryQuantityChangedAsync(TrajectoryQuantityChangedNotification notification) => Forward(notification);

            public Task ConsumeTrajectoryLowQuantityAsync(TrajectoryLowQuantityNotification notification) => Forward(notification);

            public Task SynchronizeDeviceAccessAsync(string storageDeviceId) => throw new NotSupportedException();

            public Task SynchronizeStorageDeviceAssignmentsAsync(string storageDeviceId) => throw new NotSupportedException();

            private Task Forward(object notification)
            {
                // Locked in case handlers forward from more than one thread.
                lock (Forwarded)
                {
                    Forwarded.Add(notification);
                }

                return Task.CompletedTask;
            }
        }
    }
}
