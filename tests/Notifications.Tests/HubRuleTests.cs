using System;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Notifications;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.Owin;
using Microsoft.Owin.Security.OAuth;
using Xunit;

namespace Notifications.Tests
{
    /// <summary>
    /// The hub's rules: its state follows connects and disconnects (notifications for any terminal wait for one),
    /// the system user is not tracked, an on-premise connect initializes the machines, and only authenticated
    /// users connect.
    /// </summary>
    [Collection("module")]
    public class HubRuleTests
    {
        private readonly ModuleFixture _m;

        public HubRuleTests(ModuleFixture fixture)
        {
            _m = fixture;
        }

        [Fact]
        public void NotificationsForAnyTerminalWaitUntilAUserIsConnected()
        {
            // Both fixture users are disconnected so that no user is connected. The finally block
            // reconnects them.
            _m.Alice.Connection.Stop();
            _m.Bob.Connection.Stop();
            try
            {
                var waiting = Task.Run(() => DailyUseNotificationClient.Instance.NotifyDoorOpened());
                // A notification blocks while no user is connected, so a one-second wait must time
                // out.
                Assert.False(waiting.Wait(1000));

                // A token for customer 3 with no user name is the system user, which is not
                // tracked and releases nothing.
                using (var system = new HubClient(_m.ShopFloor.HubUri, _m.ShopFloor.IssueToken(3)))
                {
                    Assert.Equal(ConnectionState.Connected, system.Connection.State);
                    Assert.False(waiting.Wait(1000));
                }

                using (var carol = _m.ShopFloor.Connect(3, "carol"))
                {
                    // The first user to connect releases the waiting notification. This on-premise
                    // connect also posts InitializeMachines for customer 3.
                    Assert.True(waiting.Wait(10000));
                    Assert.NotNull(carol.Received("doorOpened"));
                    Assert.Contains(_m.ShopFloor.VendingRequests, r => r.StartsWith("POST /VendingMachine/InitializeMachines {\"CustomerId\":3,\"DeviceId\":\"Device1\""));
                }

                waiting = Task.Run(() => DailyUseNotificationClient.Instance.NotifyDoorClosed());
                // Once carol has left there is again no user, so this notification waits until
                // alice reconnects.
                Assert.False(waiting.Wait(1000));
                _m.Alice.Connection.Start().Wait(10000);
                Assert.True(waiting.Wait(10000));
            }
            finally
            {
                // The other tests in the collection expect both users connected. Alice may already
                // be back.
                if (_m.Alice.Connection.State != ConnectionState.Connected) _m.Alice.Connection.Start().Wait(10000);
                _m.Bob.Connection.Start().Wait(10000);
            }
        }

        [Fact]
        public void AConnectionWithoutATokenIsRefused()
        {
            using (var anonymous = new HubConnection(_m.ShopFloor.HubUri, useDefaultUrl: false))
            {
                anonymous.CreateHubProxy("DailyUseNotificationHub");
                // Without a bearer token the hub start fails with 403.
                var error = Assert.ThrowsAny<Exception>(() => anonymous.Start().Wait(10000));
                Assert.Contains("403", error.ToString());
            }
        }

        [Fact]
        public async Task QueryStringTokenProviderTakesTheTokenFromItsParameter()
        {
            var provider = new QueryStringOAuthBearerProvider("access_token");
            var withToken = new OAuthRequestTokenContext(Context("deviceId=D1&access_token=abc"), null);
            // An empty parameter leaves the token that was already taken from the header.
            var without = new OAuthRequestTokenContext(Context("access_token="), "header-token");

            await provider.RequestToken(withToken);
            await provider.RequestToken(without);

            Assert.Equal("abc", withToken.Token);
            Assert.Equal("header-token", without.Token);
        }

        private static IOwinContext Context(string query)
        {
            var context = new OwinContext();
            context.Request.QueryString = new QueryString(query);
            return context;
        }
    }
}
