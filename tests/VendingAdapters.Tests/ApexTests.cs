using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.ServiceBus;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Apex;
using Eldatix.TorvaNia.Integration.Apex.Client;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;
using Eldatix.TorvaNia.VendingMachines;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceBus.Broker;
using TorvaNia.VendingMachines.ApexApi;
using VendingMachines.Simulators;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// The Service Bus stand-in on 127.0.0.1 that every Apex adapter of this test run reads: the
    /// adapters build their bus connection once per process from ServiceBusSettings.
    /// </summary>
    internal static class ServiceBusStandIn
    {
        public const string Topic = "apex";
        public const string Subscription = "ApexAdapterSubscribers";

        public static readonly ServiceBusBroker Broker = Start();

        private static ServiceBusBroker Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var broker = new ServiceBusBroker(port).AddTopic(Topic, Subscription).Start();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => broker.Dispose();
            return broker;
        }
    }

    /// <summary>
    /// The Apex adapter against the Apex API simulator on 127.0.0.1. Customer 7, storage device 3 and
    /// stock location 42 make the allocation instance "7_3-42".
    /// </summary>
    public class ApexTests : IDisposable
    {
        private const string Secret = "apex-secret";
        private const string SerialNo = "APX-0001";
        private readonly string _clientId = Guid.NewGuid().ToString("N");
        private readonly ApexSimulator _apex;
        private readonly ConcurrentQueue<MachineEvent> _events = new ConcurrentQueue<MachineEvent>();
        private ApexAdapter _adapter;

        public ApexTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // A restock rule of the same name comes first: only the dispense rule may be taken.
            _apex = new ApexSimulator(port)
                .AddClient(_clientId, Secret)
                .AddDevice(SerialNo, "site-1")
                .AddSiteRule("site-1", "sr-restock", "rule-restock", "Temporary Users", "RESTOCK")
                .AddSiteRule("site-1", "sr-1", "rule-1", "Temporary Users")
                .AddAllocationCode("rule-1", "code-1")
                .AddAllocationInstance("code-1", "inst-41", "7_3-41")
                .AddAllocationInstance("code-1", "inst-42", "7_3-42")
                .Start();

            // TokenProviderFactory builds its token providers once per process from ConnectivitySettings, and
            // an Apex pick asks it for a token: the shop-floor stub must have set the settings first.
            GC.KeepAlive(ShopFloorStub.Instance);
            ConnectivitySettings.Instance.ApexAPIBaseUri = _apex.BaseUri;
            ServiceBusSettings.Instance.ConnectionString = ServiceBusStandIn.Broker.ConnectionString;
            ServiceBusSettings.Instance.MessagingTopic = ServiceBusStandIn.Topic;
            VendingMachinesSettings.Instance.IsEmulatorEnabled = false;
        }

        public void Dispose()
        {
            _adapter?.Dispose();
            _apex.Dispose();
        }

        private ApexAdapter InitializedAdapter()
        {
            _adapter = new ApexNonRoboticAdapter();
            _adapter.MachineEventOccured += (s, e) => _events.Enqueue(e);
            Assert.True(_adapter.Initialize(Settings()));
            return _adapter;
        }

        private InitializeSettings Settings() => new InitializeSettings
        {
            CustomerId = 7,
            DeviceId = "Device1",
            StorageDeviceId = "Stock.StorageDevice3",
            SerialNo = SerialNo,
            Claims = new[] { Tuple.Create("apex_client_id", _clientId), Tuple.Create("apex_client_secret", Secret) }
        };

        private static PickOperationSettings Pick(int location = 42) => new PickOperationSettings
        {
            PickLocations = new[] { new PickItemLocation { ItemId = "Item1", Location = $"A{location}", LocationId = $"Stock.StockLocation{location}", HardwareAddress = "1" } }
        };

        private MachineEvent WaitForEvent(EventType type, int timeoutMs = 5000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < until)
            {
                var found = _events.FirstOrDefault(e => e.EventType == type);
                if (found != null)
                {
                    return found;
                }
                Thread.Sleep(50);
            }
            return null;
        }

        private NotificationMessage Dispensed(string barCode, int quantity) => new NotificationMessage
        {
            Id = "tx-1",
            CustomerId = 7,
            StorageDeviceId = "Stock.StorageDevice3",
            EmployeeId = barCode,
            ProductSku = "ITEM-42",
            QtyDispensed = quantity
        };

        private static ServiceBusMessage BusMessage(object content) => new ServiceBusMessage(JsonConvert.SerializeObject(content))
        {
            ContentType = content.GetType().Name
        };

        [Fact(Timeout = 60000)]
        public Task DispenseFromTheBus_ClosesTheLocation_AndMessagesForOthersAreNotTaken() => Task.Run(async () =>
        {
            var before = ServiceBusStandIn.Broker.MessageCount(ServiceBusStandIn.Topic, ServiceBusStandIn.Subscription);
            Assert.True(InitializedAdapter().PickMany(Pick()));
            var started = WaitForEvent(EventType.UpdateStarted);
            var lastName = _apex.Users[started.LocationCode].LastName;

            await using (var client = new ServiceBusClient(ServiceBusStandIn.Broker.ConnectionString))
            {
                var sender = client.CreateSender(ServiceBusStandIn.Topic);
                // Another device's dispense, and a device log of our user that is no QTY_TAKEN_ZERO.
                await sender.SendMessageAsync(BusMessage(new TrajectoryTransaction { Id = "tx-other", CustomerId = 7, StorageDeviceId = "Stock.StorageDevice4", EmployeeId = "99999999", ProductSku = "ITEM-41", QtyDispensed = 1 }));
                await sender.SendMessageAsync(BusMessage(new TrajectoryDeviceLog { LogId = "log-1", CustomerId = 7, StorageDeviceId = "Stock.StorageDevice3", LogType = "DOOR_OPENED", UserName = "TemporaryUser " + lastName }));
                await sender.SendMessageAsync(BusMessage(new TrajectoryTransaction { Id = "tx-1", CustomerId = 7, StorageDeviceId = "Stock.StorageDevice3", EmployeeId = started.LocationCode, ProductSku = "ITEM-42", QtyDispensed = 2 }));
            }

            var closed = WaitForEvent(EventType.LocationClosed, 10000);
            Assert.NotNull(closed);
            var transaction = Assert.Single(JArray.Parse(closed.EventContext));
            Assert.Equal("tx-1", (string)transaction["Id"]);
            Assert.Equal(2, (int)transaction["QtyDispensed"]);
            Assert.Equal("Stock.StockLocation42", (string)transaction["StockLocationId"]);
            Assert.Equal("INACTIVE", _apex.Users.Values.Single(u => u.LastName == lastName).PassportStatus);

            // Only the adapter's own dispense was completed; the other two stay on the subscription.
            Assert.Equal(before + 2, ServiceBusStandIn.Broker.MessageCount(ServiceBusStandIn.Topic, ServiceBusStandIn.Subscription));
        });

        [Fact(Timeout = 30000)]
        public Task PickMany_GivesATemporaryUserAccessToTheLocation() => Task.Run(() =>
        {
            var adapter = InitializedAdapter();

            Assert.True(adapter.PickMany(Pick()));

            var started = WaitForEvent(EventType.UpdateStarted);
            Assert.NotNull(started);
            var barCode = started.LocationCode;
            Assert.Matches("^[1-9][0-9]{7}$", barCode);
            var user = _apex.Users[barCode];
            Assert.Equal("ACTIVE", user.PassportStatus);
            Assert.StartsWith("7\\", user.LastName);
            Assert.Contains(barCode, _apex.SiteRuleMembers["sr-1"]);
            Assert.Contains(Tuple.Create("sr-1", "inst-42", barCode), _apex.InstanceMembers);
            Assert.Equal("Stock.StockLocation42", started.LocationId);
        });

        [Fact(Timeout = 30000)]
        public Task Dispense_RetiresTheUserAndClosesTheLocationOnce() => Task.Run(async () =>
        {
            var adapter = InitializedAdapter();
            Assert.True(adapter.PickMany(Pick()));
            var barCode = WaitForEvent(EventType.UpdateStarted).LocationCode;
            var lastName = _apex.Users[barCode].LastName;

            await adapter.NotificationHandler(Dispensed(barCode, 2), CancellationToken.None);
            await adapter.NotificationHandler(Dispensed(barCode, 1), CancellationToken.None);

            var closed = WaitForEvent(EventType.LocationClosed);
            Assert.NotNull(closed);
            var transactions = JArray.Parse(closed.EventContext);
            Assert.Equal(new[] { 2, 1 }, transactions.Select(t => (int)t["QtyDispensed"]));
            Assert.All(transactions, t => Assert.Equal("Stock.StockLocation42", (string)t["StockLocationId"]));

            // The user is overwritten once: new employee id, inactive, same last name.
            Assert.False(_apex.Users.ContainsKey(barCode));
            var retired = _apex.Users.Values.Single(u => u.LastName == lastName);
            Assert.Equal("INACTIVE", retired.PassportStatus);
            Assert.Single(_apex.Requests, r => r.StartsWith("PATCH users/"));
            Thread.Sleep(2000);
            Assert.Single(_events, e => e.EventType == EventType.LocationClosed);
        });

        [Fact(Timeout = 30000)]
        public Task Cancel_RetiresTheUserAndDropsLaterDispenses() => Task.Run(async () =>
        {
            var adapter = InitializedAdapter();
            Assert.True(adapter.PickMany(Pick()));
            var barCode = WaitForEvent(EventType.UpdateStarted).LocationCode;

            Assert.True(adapter.PerformOperation(OperationType.Cancel, Pick()));

            Assert.NotNull(WaitForEvent(EventType.UpdateAborted));
            Assert.False(_apex.Users.ContainsKey(barCode));
            Assert.Equal("INACTIVE", _apex.Users.Values.Single().PassportStatus);
            await adapter.NotificationHandler(Dispensed(barCode, 1), CancellationToken.None);
            Assert.Null(WaitForEvent(EventType.LocationClosed, 2500));
        });

        [Fact(Timeout = 30000)]
        public Task PickAndCancel_InEmulatorMode_CallNoCabinet() => Task.Run(() =>
        {
            VendingMachinesSettings.Instance.IsEmulatorEnabled = true;
            try
            {
                var adapter = InitializedAdapter();

                Assert.True(adapter.PickMany(Pick()));
                Assert.NotNull(WaitForEvent(EventType.UpdateStarted));
                Assert.True(adapter.PerformOperation(OperationType.Cancel, Pick()));
                Assert.NotNull(WaitForEvent(EventType.UpdateAborted));
                Assert.Empty(_apex.Users);
            }
            finally
            {
                VendingMachinesSettings.Instance.IsEmulatorEnabled = false;
            }
        });

        [Fact(Timeout = 30000)]
        public Task PickMany_RefusesABusyLocationButNotAnother() => Task.Run(() =>
        {
            var adapter = InitializedAdapter();
            Assert.True(adapter.PickMany(Pick(42)));

            var busy = Assert.Throws<Exception>(() => adapter.PickMany(Pick(42)));
            Assert.Contains("already processing", busy.Message);
            Assert.True(adapter.PickMany(Pick(41)));
            Assert.Equal(2, _apex.Users.Count);
        });

        [Fact(Timeout = 30000)]
        public Task PickMany_ThatFailsToDispense_LeavesTheLocationFree() => Task.Run(() =>
        {
            var adapter = InitializedAdapter();
            Assert.False(adapter.PickMany(Pick(43)));

            _apex.AddAllocationInstance("code-1", "inst-43", "7_3-43");
            Assert.True(adapter.PickMany(Pick(43)));
        });

        [Fact(Timeout = 30000)]
        public Task PickMany_RefusesTwoLocations() => Task.Run(() =>
        {
            var adapter = InitializedAdapter();
            var pick = Pick(42);
            pick.PickLocations = pick.PickLocations.Concat(Pick(41).PickLocations).ToArray();

            Assert.Throws<Exception>(() => adapter.PickMany(pick));
            Assert.Empty(_apex.Users);
        });

        [Fact(Timeout = 30000)]
        public Task Initialize_FailsWithoutADispenseRuleForTemporaryUsers_AndIsTriedAgain() => Task.Run(() =>
        {
            _adapter = new ApexNonRoboticAdapter();
            var settings = Settings();
            settings.SerialNo = "APX-0002";
            _apex.AddDevice("APX-0002", "site-2").AddSiteRule("site-2", "sr-2", "rule-2", "Temporary Users", "RESTOCK");

            Assert.False(_adapter.Initialize(settings));
            Assert.False(_adapter.IsInitialized(settings));

            _apex.AddSiteRule("site-2", "sr-3", "rule-1", "Temporary Users");
            Assert.True(_adapter.Initialize(settings));
        });

        [Fact(Timeout = 30000)]
        public Task Client_FetchesATokenWhenRefused_AndThrowsKnownErrorsAtOnce() => Task.Run(async () =>
        {
            _apex.Faults["siterules"] = Tuple.Create(400, "{\"code\":\"ast-00004\",\"message\":\"Site site-9 not found\"}");
            var rules = new ApexApiClientFactory().CreateRulesClient(_clientId, Secret);

            var error = await Assert.ThrowsAsync<ResourceNotFoundException>(() => rules.GetDispenseSiteRulesAsync("site-9"));

            Assert.Contains("Site site-9 not found", error.Message);
            Assert.Equal(new[] { "GET siterules?siteId=site-9", "POST token?grant_type=client_credentials", "GET siterules?siteId=site-9" }, _apex.Requests.ToArray());
        });

        [Fact(Timeout = 30000)]
        public Task Client_GivesUpAfterThreeAttemptsOnUnknownErrors() => Task.Run(async () =>
        {
            _apex.Faults["siterules"] = Tuple.Create(500, "{\"code\":\"AST-99999\",\"message\":\"Internal error\"}");
            var rules = new ApexApiClientFactory().CreateRulesClient(_clientId, Secret);

            var error = await Assert.ThrowsAsync<ApexApiException>(() => rules.GetDispenseSiteRulesAsync("site-1"));

            Assert.Equal("Apex API call failed with error: {\"code\":\"AST-99999\",\"message\":\"Internal error\"}", error.Message);
            Assert.Equal(3, _apex.Requests.Count(r => r.StartsWith("GET siterules")));
        });

        [Fact(Timeout = 30000)]
        public Task Client_ReportsRefusedCredentials() => Task.Run(async () =>
        {
            var rules = new ApexApiClientFactory().CreateRulesClient(_clientId, "wrong");

            var error = await Assert.ThrowsAsync<ApexApiException>(() => rules.GetDispenseSiteRulesAsync("site-1"));

            Assert.Equal("Apex API call failed with error: invalid_client", error.Message);
        });

        [Fact]
        public void DeviceLogs_AreMatchedByTheLastNameInTheUserName()
        {
            var sync = new PickSync("test");
            var operation = sync.StartLocationFlow(Pick(), "12345678", "7\\636000000000000000");

            Assert.Same(operation, sync.ForMessage(new NotificationMessage { UserName = "TemporaryUser 7\\636000000000000000" }));
            Assert.Null(sync.ForMessage(new NotificationMessage { UserName = "7\\636000000000000001" }));
            Assert.Null(sync.ForMessage(new NotificationMessage { EmployeeId = "87654321", UserName = "7\\636000000000000000" }));
        }

        [Fact]
        public void AllocationInstanceName_NeedsNumericIds()
        {
            Assert.Equal("7_3-42", ApexHelper.GetAllocationInstanceName(7, "Stock.StorageDevice3", "Stock.StockLocation42"));
            Assert.Throws<Exception>(() => ApexHelper.GetAllocationInstanceName(7, "Stock.StorageDevice3", "Stock.StockLocationA"));
            Assert.Throws<Exception>(() => ApexHelper.GetAllocationInstanceName(7, null, "Stock.StockLocation42"));
        }

        [Fact]
        public void Credentials_NeedBothIdAndSecret()
        {
            Assert.Null(ClientCredentials.GetApexCredentials(null));
            Assert.Throws<Exception>(() => ClientCredentials.GetApexCredentials(new[] { Tuple.Create("apex_client_id", "id") }));
        }
    }
}
