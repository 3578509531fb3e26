using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;
using Eldatix.TorvaNia.Integration.Accessories.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Synchronization.Tests
{
    /// <summary>
    /// The listening service as the accessories module registers it; the shop-floor server it posts its
    /// notifications to is a recorder on 127.0.0.1 (which also hands out the service token), the
    /// access-control client a fake.
    /// </summary>
    public sealed class ListeningServiceTests : IDisposable
    {
        private static readonly IContainer Container;
        private static readonly FakeClient Client = new FakeClient();

        static ListeningServiceTests()
        {
            ShopFloorServer.Start();
            ConnectivitySettings.Instance.IsOnPremise = true;
            SecuritySettings.Instance.CustomerId = 1;

            var builder = new ContainerBuilder();
            builder.RegisterModule(new AccessoriesIntegrationServicesModule());
            builder.RegisterInstance<IAccessControlDailyUseClientFactory>(Client);
            Container = builder.Build();
        }

        public void Dispose()
        {
            while (ShopFloorServer.Posted.TryTake(out _))
            {
            }
            while (Client.Requests.TryDequeue(out _))
            {
            }
        }

        private static async Task<IListeningService> ListenAsync(ListeningMode mode)
        {
            var service = Container.Resolve<IListeningService>();
            await service.SetListeningModeAsync(mode);
            return service;
        }

        private static (string Method, JObject Body) NextPost()
        {
            Assert.True(ShopFloorServer.Posted.TryTake(out var post, TimeSpan.FromSeconds(20)), "no notification posted");
            return post;
        }

        [Fact]
        public async Task CardReadForLoginBecomesAOneTimeLogin()
        {
            var service = await ListenAsync(ListeningMode.LoginKey);

            service.ReceiveData("4711", KeyType.Barcode);

            var post = NextPost();
            Assert.Equal("NotifyExternalAuthentication", post.Method);
            Assert.Equal(("otk-4711", "pw"), ((string)post.Body["UserName"], (string)post.Body["Message"]));
            Assert.Equal(("4711", (int)KeyType.Barcode), Client.Requests.Single());
        }

        [Fact]
        public async Task KeyOfNoUserFailsTheLoginOfItsKind()
        {
            var service = await ListenAsync(ListeningMode.LoginKey);

            service.ReceiveData("unknown", KeyType.Coges);
            Assert.Equal(("NotifyExternalAuthenticationFailed", "CogesLoginFailed"), Message(NextPost()));

            service.ReceiveData("unknown", KeyType.Barcode);
            Assert.Equal(("NotifyExternalAuthenticationFailed", "CardLoginFailed"), Message(NextPost()));
        }

        [Fact]
        public async Task PreEnrolmentHandsTheKeyOnWithoutLogin()
        {
            var service = await ListenAsync(ListeningMode.PreEnroll);

            service.ReceiveData("C-1", KeyType.Coges);
            Assert.Equal(("NotifyCogesData", "C-1"), Message(NextPost()));
            service.ReceiveData("4711", KeyType.Barcode);
            Assert.Equal(("NotifyCardData", "4711"), Message(NextPost()));
            Assert.Empty(Client.Requests);

            await service.SetListeningModeAsync(ListeningMode.Off);
            service.ReceiveData("4711", KeyType.Barcode);
            Assert.False(ShopFloorServer.Posted.TryTake(out _, TimeSpan.FromMilliseconds(500)));
        }

        private static (string, string) Message((string Method, JObject Body) post) => (post.Method, (string)post.Body["Message"]);

        private sealed class FakeClient : IAccessControlDailyUseClientFactory, IAccessControlDailyUseClient
        {
            public ConcurrentQueue<(string, int)> Requests { get; } = new ConcurrentQueue<(string, int)>();

            public IAccessControlDailyUseClient Create() => this;

            public Task<SettingsView> GetSettingsAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
                Task.FromResult(new SettingsView { CanUseFingerprintReader = true });

            public Task<OneTimeCredentialProxy> CreateOneTimeAccessAsync(string key, int keyType)
            {
                Requests.Enqueue((key, keyType));
                if (key == "unknown")
                {
                    throw new OneTimeAccessException("UserKeyNoMatchFound");
                }

                return Task.FromResult(new OneTimeCredentialProxy { Key = "otk-" + key, Password = "pw" });
            }

            public Task<System.Collections.Generic.IEnumerable<UserViewProxy>> GetUsersAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
                throw new NotSupportedException();

            public Task<System.Collections.Generic.IEnumerable<UserGroupViewProxy>> GetUserGroupsAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
                throw new NotSupportedException();

            public Task<UserViewProxy> GetUserAsync(string name, CancellationToken cancellationToken = default(CancellationToken)) =>
                throw new NotSupportedException();
        }
    }
}
