using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.DailyUse.Services;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Integration.Accessories.Client;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Services;
using TestSupport;
using Xunit;

namespace AccessoriesIntegration.Tests
{
    /// <summary>
    /// The accessories module's routes over HTTP on the running module, and its callers reaching it through the
    /// accessories client: the vending machines' barcode event and the daily-use login methods. The module's
    /// listening service is off until a test sets its mode (and sets it off again).
    /// </summary>
    public class AccessoriesJobTests : IClassFixture<AccessoriesJobTests.RunningModule>
    {
        public sealed class RunningModule : IDisposable
        {
            public RunningModule()
            {
                Server = new ShopFloorServer();
                Module = new AccessoriesModule(Server);
            }

            internal ShopFloorServer Server { get; }

            internal AccessoriesModule Module { get; }

            public void Dispose()
            {
                Module.Dispose();
                Server.Dispose();
            }
        }

        private readonly RunningModule _running;

        public AccessoriesJobTests(RunningModule running)
        {
            _running = running;
        }

        private static string Send(HttpClient client, HttpMethod method, string path, HttpStatusCode expected, string json = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            using (var response = client.SendAsync(request).Result)
            {
                var body = response.Content.ReadAsStringAsync().Result;
                Assert.True(expected == response.StatusCode, $"{method} {path}: {(int)response.StatusCode} {body}");
                return body;
            }
        }

        private bool OneTimeAccessAsked(string key) =>
            _running.Server.Requests.Any(x => x.StartsWith("POST /AccessControlDailyUse/UserKeys/CreateOneTimeAccess?key=" + key + "&type=1 "));

        [Fact]
        public void Health_check_is_anonymous_and_the_update_state_is_read_with_a_shop_floor_token()
        {
            using (var anonymous = _running.Module.Client(null))
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                Send(anonymous, HttpMethod.Get, "AccessoriesIntegrationHealth/Check", HttpStatusCode.OK);
                Send(anonymous, HttpMethod.Get, "Updates/UpdateAvailable", HttpStatusCode.Unauthorized);

                // No update agent command is configured, so the checks never ran and no update is known.
                Assert.Equal("{\"IsUpdateAvailable\":false}", Send(client, HttpMethod.Get, "Updates/UpdateAvailable", HttpStatusCode.OK));
            }
        }

        [Fact]
        public void Card_data_is_ignored_while_listening_is_off_and_asks_a_one_time_access_for_login()
        {
            using (var anonymous = _running.Module.Client(null))
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                Send(anonymous, HttpMethod.Post, "ReceiveCardData", HttpStatusCode.Unauthorized, "\"C100\"");

                Send(client, HttpMethod.Post, "ReceiveCardData", HttpStatusCode.OK, "\"C100\"");
                Assert.False(OneTimeAccessAsked("C100"));

                _running.Module.ListeningService.SetListeningModeAsync(ListeningMode.LoginKey).Wait();
                try
                {
                    Send(client, HttpMethod.Post, "ReceiveCardData", HttpStatusCode.OK, "\"C200\"");

                    // A card is a barcode key (daily-use key type 1); the access-control module answers 404 here,
                    // and the operator screen is told that the card login failed.
                    Assert.True(_running.Server.WaitFor(x => x.Contains("/Notifications/NotifyExternalAuthenticationFailed") && x.Contains("CardLoginFailed")));
                    Assert.True(OneTimeAccessAsked("C200"));
                }
                finally
                {
                    _running.Module.ListeningService.SetListeningModeAsync(ListeningMode.Off).Wait();
                }
            }
        }

        [Fact]
        public void Login_methods_are_the_readers_the_module_listens_to()
        {
            using (var anonymous = _running.Module.Client(null))
            using (var client = _running.Module.Client(_running.Server.IssueToken()))
            {
                Send(anonymous, HttpMethod.Get, "GetLoginMethods", HttpStatusCode.Unauthorized);

                // Only the key window's card readers: no Coges adapter was started and no fingerprint reader is here.
                Assert.Equal("[1]", Send(client, HttpMethod.Get, "GetLoginMethods", HttpStatusCode.OK));
            }
        }

        [Fact]
        public void Vending_barcode_event_reaches_the_listening_service_of_the_module()
        {
            var handler = new MachineEventsHandler(new StockDailyUseClientFactory(), new AccessoriesIntegrationClientFactory());
            _running.Module.ListeningService.SetListeningModeAsync(ListeningMode.LoginKey).Wait();
            try
            {
                handler.OnEventOccured(new VendingMachineEvent { EventType = EventType.BarcodeDetected, CustomerId = 1, DeviceId = "Device1", HardwareAddress = "V300" }).Wait();

                Assert.True(_running.Server.WaitFor(x => x.Contains("/Notifications/NotifyScannedText") && x.Contains("V300")));
                Assert.True(_running.Server.WaitFor(x => x.StartsWith("POST /AccessControlDailyUse/UserKeys/CreateOneTimeAccess?key=V300&type=1 ")));
            }
            finally
            {
                _running.Module.ListeningService.SetListeningModeAsync(ListeningMode.Off).Wait();
            }
        }

        private sealed class UserKeys : MemoryRepository<UserKey>, IUserKeyRepository { }

        private sealed class DailyUseUserKeys : MemoryRepository<DailyUseUserKey>, IDailyUseUserKeyRepository { }

        private sealed class OneTimeCredentials : MemoryRepository<OneTimeCredential>, IOneTimeCredentialRepository { }

        [Fact]
        public void Daily_use_authentication_methods_are_the_login_methods_of_the_module()
        {
            var userKeys = new UserKeys();
            userKeys.Items.Add(new UserKey { Id = "k1", Version = 1, Number = "111", Type = DailyUseUserKeyType.Rfid, UserId = "u1" });
            var service = new DailyUseUserKeyService(new DailyUseUserKeys(), userKeys, new Users(), new OneTimeCredentials(), new AccessoriesIntegrationClientFactory(), new ObjectCopier());

            var methods = service.GetAuthenticationMethods("Device1", "u1");

            Assert.Equal(new[] { (DailyUseUserKeyType.Rfid, true) }, methods.Select(x => (x.Type, x.IsActive)));
        }
    }
}
