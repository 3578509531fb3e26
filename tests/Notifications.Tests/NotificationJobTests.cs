using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.Notifications.DailyUse;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Notifications.Tests
{
    /// <summary>
    /// The shop floor with the running notification module, and two connected hub clients: alice of customer 1 and
    /// bob of customer 2.
    /// </summary>
    public sealed class ModuleFixture : IDisposable
    {
        internal readonly ShopFloor ShopFloor = new ShopFloor();
        internal readonly HubClient Alice;
        internal readonly HubClient Bob;

        /// <summary>
        /// The users belong to different customers, so group-only delivery can be told apart from
        /// delivery to every connection.
        /// </summary>
        public ModuleFixture()
        {
            Alice = ShopFloor.Connect(1, "alice");
            Bob = ShopFloor.Connect(2, "bob");
        }

        /// <summary>
        /// The clients are disposed before the shop floor they are connected to.
        /// </summary>
        public void Dispose()
        {
            Alice.Dispose();
            Bob.Dispose();
            ShopFloor.Dispose();
        }
    }

    /// <summary>
    /// Every class in this collection shares one fixture, and xUnit runs the tests of one
    /// collection one at a time.
    /// </summary>
    [CollectionDefinition("module")]
    public class ModuleCollection : ICollectionFixture<ModuleFixture>
    {
    }

    /// <summary>
    /// Each notification group posted over HTTP by 069's client (with the shop-floor token of customer 1, as the
    /// services post them) reaching the connected hub clients it is meant for: the device notifications go to the
    /// customer's group, the e-mail failure to its user, the terminal's own events to every connection.
    /// </summary>
    [Collection("module")]
    public class NotificationJobTests
    {
        private readonly ModuleFixture _m;
        private readonly IDailyUseNotificationClient _client = DailyUseNotificationClient.Instance;

        public NotificationJobTests(ModuleFixture fixture)
        {
            _m = fixture;
        }

        /// <summary>
        /// The cust_id claim picks the customer group for the async notifications. A non-empty
        /// authentication type makes the identity authenticated.
        /// </summary>
        private static void AsCustomer(int customerId)
            => Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("cust_id", customerId.ToString()) }, "Bearer"));

        [Fact]
        public void ScannerCardAndFingerprintDataReachEveryClient()
        {
            _client.NotifyScannedText("4711");
            _client.NotifyCardData("card-1");
            _client.NotifyFingerprintData("fp-1");
            // Received gives the call arguments as a JSON array.
            Assert.Equal("4711", (string)_m.Alice.Received("scannedText")[0]);
            Assert.Equal("4711", (string)_m.Bob.Received("scannedText")[0]);
            Assert.Equal("card-1", (string)_m.Alice.Received("cardData")[0]);
            Assert.Equal("fp-1", (string)_m.Bob.Received("fingerprintData")[0]);
        }

        [Fact]
        public void ExternalAuthenticationReachesEveryClient()
        {
            _client.NotifyExternalAuthentication("key-7", "secret");
            _client.NotifyExternalAuthenticationFailed("unknown key");
            Assert.Equal(new JArray("key-7", "secret"), _m.Alice.Received("externalAuthentication"));
            Assert.Equal("unknown key", (string)_m.Bob.Received("externalAuthenticationFailed")[0]);
        }

        [Fact]
        public void UpdateStartedReachesEveryClientAndMarksTheLastSentNotification()
        {
            var observed = DateTime.UtcNow.AddSeconds(-1000);
            // A time observed now counts as healthy.
            Assert.True(_m.Alice.Proxy.Invoke<bool>("HealthCheck", DateTime.UtcNow).Result);

            _client.NotifyUpdateAvailable();
            _client.NotifyUpdateStarted();

            Assert.NotNull(_m.Alice.Received("updateAvailable"));
            Assert.NotNull(_m.Bob.Received("updateStarted"));
            // Sent now, last observed 1000 s ago: beyond the 900 s tolerance, the hub is not delivering.
            Assert.False(_m.Alice.Proxy.Invoke<bool>("HealthCheck", observed).Result);
            // The same notification observed now is within the tolerance again.
            Assert.True(_m.Alice.Proxy.Invoke<bool>("HealthCheck", DateTime.UtcNow).Result);
        }

        [Fact]
        public void DispensingReachesEveryClient()
        {
            _client.NotifyDispenseStarted();
            _client.NotifyItemDispenseCompleted("I1", "L1", "Any", 2);
            _client.NotifyDispenseFinished(new { TransactionId = 12 });
            Assert.NotNull(_m.Alice.Received("dispenseStarted"));
            Assert.Equal(new JArray("I1", "L1", "Any", 2), _m.Bob.Received("itemDispenseCompleted"));
            Assert.Equal(12, (int)_m.Alice.Received("dispenseFinished")[0]["TransactionId"]);
        }

        [Fact]
        public void LocationEventsReachEveryClient()
        {
            _client.NotifyLocationUnlocked("I2", "L2", "Any");
            _client.NotifyLocationCode("I2", "L2", "Any", "1234");
            _client.NotifyLocationClosed("I2", "L2", "Any", new { Step = "closed" });
            Assert.Equal(new JArray("I2", "L2", "Any"), _m.Alice.Received("locationUnlocked"));
            Assert.Equal("1234", (string)_m.Bob.Received("locationCode")[3]);
            Assert.Equal("closed", (string)_m.Alice.Received("locationClosed")[3]["Step"]);
        }

        [Fact]
        public void VendingMachineActionsReachEveryClient()
        {
            _client.NotifyVendingMachineError("jammed", new Dictionary<string, string> { ["Drawer"] = "3" });
            _client.NotifyTakePressed("L3");
            Assert.Equal("3", (string)_m.Alice.Received("vendingMachineError")[1]["Drawer"]);
            Assert.Equal("L3", (string)_m.Bob.Received("takePressed")[0]);
        }

        [Fact]
        public async Task DeviceStructureReachesOnlyTheCustomersGroup()
        {
            AsCustomer(1);
            await _client.NotifyDeviceStructureChangedAsync("D1", CancellationToken.None);
            // The explicit customer 2 decides the group, even though the principal is customer 1.
            await _client.NotifyDeviceLockedAsync("D2", 2, CancellationToken.None);

            Assert.Equal("D1", (string)_m.Alice.Received("deviceStructureChanged")[0]);
            Assert.Equal("D2", (string)_m.Bob.Received("deviceLocked")[0]);
            // With a 300 ms timeout, Received returns null when nothing arrives. Absence is only
            // checked for that window.
            Assert.Null(_m.Bob.Received("deviceStructureChanged", 300));
            Assert.Null(_m.Alice.Received("deviceLocked", 300));
        }

        [Fact]
        public async Task SynchronizationReachesOnlyTheCustomersGroup()
        {
            // The non-zero offset checks that the offset survives the round trip, not just the
            // instant.
            var date = new DateTimeOffset(2026, 12, 1, 8, 30, 0, TimeSpan.FromHours(1));
            AsCustomer(2);
            await _client.NotifySynchronizationFinishedAsync("D5", date, CancellationToken.None);

            var args = _m.Bob.Received("synchronizationFinished");
            Assert.Equal("D5", (string)args[0]);
            Assert.Equal(date, args[1].ToObject<DateTimeOffset>());
            Assert.Null(_m.Alice.Received("synchronizationFinished", 300));
        }

        [Fact]
        public void DemoToLiveReachesOnlyTheCustomersGroup()
        {
            // The customer is passed as an argument, so no principal is set.
            _client.NotifyDemoToLiveTransitionStarted(2, "admin");
            Assert.Equal(2, (int)_m.Bob.Received("demoToLiveTransitionStarted")[0]);
            Assert.Null(_m.Alice.Received("demoToLiveTransitionStarted", 300));
        }

        [Fact]
        public void EmailSendFailureReachesOnlyItsUser()
        {
            // The user name addresses one user. Bob gets the message and alice, who is connected
            // too, does not.
            _client.NotifyEmailSendFailed("bob", "item-9", "mailbox full");
            Assert.Equal(new JArray("item-9", "mailbox full"), _m.Bob.Received("emailSendFailed"));
            Assert.Null(_m.Alice.Received("emailSendFailed", 300));
        }

        [Fact]
        public async Task HealthEndpointAnswers()
        {
            using (var http = new HttpClient())
            {
                var response = await http.GetAsync(_m.ShopFloor.BaseUri + "/DailyUseNotification/DailyUseNotificationHealth/Check");
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("Version", await response.Content.ReadAsStringAsync());
            }
        }
    }
}
