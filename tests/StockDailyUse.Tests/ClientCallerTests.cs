using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Controllers;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Eldatix.TorvaNia.VendingMachines.Services;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using TestSupport;
using Xunit;

namespace StockDailyUse.Tests
{
    /// <summary>
    /// The jobs of the services that use the stock daily-use client, run in-process against the running module: the
    /// vending machines' initialization (the storage-device hardware lookup), an operation of the vending module's
    /// controller on a storage device, and the access-control lock-out of a user (the stock settings of the
    /// notification e-mail). They take their token from the shop-floor identity server's token endpoint, served here
    /// on the module's origin, as an on-premise service gets it.
    /// </summary>
    [Collection("module")]
    public class ClientCallerTests : IClassFixture<ClientCallerTests.TokenEndpoint>
    {
        private readonly RunningModule _m;

        public ClientCallerTests(RunningModule module, TokenEndpoint tokens)
        {
            _m = module;
            // xUnit builds the class once per test, but the fixture is shared, so Serve starts the
            // listener only once.
            tokens.Serve(module);
            // These process-wide settings are read for the client-credentials request. The token
            // endpoint answers any request alike.
            SecuritySettings.Instance.CustomerId = 1;
            SecuritySettings.Instance.BrandId = 1;
            SecuritySettings.Instance.CustomerSecret = "local";
        }

        [Fact]
        public void Vending_machines_initialization_asks_the_module_for_the_devices_hardware_and_initializes_none()
        {
            var vending = new VendingService();
            var failures = new ConcurrentQueue<string>();
            using (var log = new ObservableEventListener())
            {
                log.EnableEvents(VendingMachinesEventSource.Log, EventLevel.Error);
                log.Subscribe(new Failures(failures));
                // Counted before the call, so a higher count afterwards shows the hardware lookup
                // reached the database.
                var connections = _m.DatabaseConnections;

                new VendingMachinesInitializer((IVendingMachineService)vending.GetTransparentProxy(), new StockDailyUseClientFactory())
                    .InitializeVendingMachinesAsync(1, "Device1", InitializeReason.Startup).Wait();

                Assert.True(_m.DatabaseConnections > connections);
            }
            // The lookup failed, so the vending service was never asked to initialize a machine.
            Assert.Empty(vending.Calls);
            // Exactly one error event is expected. Its payload carries the device id and the
            // module's 500.
            var failure = Assert.Single(failures);
            Assert.Contains("Initialization of the vending machines of device 'Device1' failed", failure);
            Assert.Contains("500 (InternalServerError)", failure);
        }

        [Fact]
        public void A_vending_operation_on_a_storage_device_the_module_cannot_look_up_fails_on_its_system_event()
        {
            // The vending module's controller, as its web app runs it for a request of the shop-floor operator.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("cust_id", "1") }, "Bearer"));
            var vending = new VendingService();
            var request = new HttpRequestMessage(HttpMethod.Get, _m.Uri);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _m.Token());
            request.Headers.Add("DeviceId", "Device1");
            // Built on the recording proxy. The null argument is passed as it stands.
            var controller = new VendingMachineController((IVendingMachineService)vending.GetTransparentProxy(), null, new StockDailyUseClientFactory()) { Request = request };
            var connections = _m.DatabaseConnections;

            // The hardware lookup (500) counts as no storage device; the system event then written (400) fails the action.
            var failure = Assert.Throws<HttpRequestException>(() => controller.ActionDone("S1").GetAwaiter().GetResult());

            // At least two connections: one for the hardware lookup and one for the system event.
            Assert.True(_m.DatabaseConnections >= connections + 2);
            Assert.Contains("400 (Bad Request)", failure.Message);
            Assert.Empty(vending.Calls);
        }

        [Fact]
        public void A_user_locked_out_asks_the_module_for_the_stock_settings_of_the_notification_e_mail()
        {
            var users = new Users { Items = { new UserView { Id = "u1", CustomerId = 1, Name = @"ACME\op" } } };
            var customers = new CustomerSettings { Items = { new CustomerSettingsView { Id = "c1", CustomerId = 1, CustomerShortName = "ACME" } } };
            // MaxNumberOfLoginAttempts 1 lets a single failed login lock the user.
            var settings = new Settings
            {
                // Another customer's settings row: the notification reads the locked user's own.
                Items =
                {
                    new SettingsView { Id = "s1", CustomerId = 1, RetryPolicyForLogin = true, MaxNumberOfLoginAttempts = 1, LockedAccountsNotificationRecipients = new[] { "admin@acme.test" } },
                    new SettingsView { Id = "s2", CustomerId = 2 }
                }
            };
            using (var container = new DailyUseAccessControlContainerBuilder().CreateContainer(false))
            using (var scope = container.BeginLifetimeScope(builder =>
            {
                // Registrations in the lifetime scope override the container's for these
                // interfaces, since Autofac resolves the last registration.
                builder.RegisterInstance(users).As<IReadOnlyUserRepository>();
                builder.RegisterInstance(customers).As<ICustomerSettingsViewRepository>();
                builder.RegisterInstance(settings).As<ISettingsViewRepository>();
            }))
            {
                var service = scope.Resolve<IDailyUseUserService>();
                var connections = _m.DatabaseConnections;

                // Settings/Get reads the daily-use database, which is not here: the module answers 400.
                var failure = Assert.Throws<AggregateException>(() => service.UpdateRetryPolicy(@"ACME\op", "ACME"));

                Assert.True(_m.DatabaseConnections > connections);
                // The service blocks on a task, so the HTTP failure arrives wrapped in an
                // AggregateException.
                Assert.IsType<HttpRequestException>(failure.InnerException);
                Assert.Contains("400 (Bad Request)", failure.InnerException.Message);
                // The user is locked before the settings request fails.
                Assert.True(users.Items[0].IsLocked);
            }
        }

        /// <summary>
        /// The shop-floor identity server's token endpoint on the module's origin: each client-credentials request gets
        /// a shop-floor token of customer 1.
        /// </summary>
        public sealed class TokenEndpoint : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private RunningModule _module;

            public void Serve(RunningModule module)
            {
                lock (_listener)
                {
                    // Later test classes share the fixture and would otherwise add the prefix and
                    // start the listener a second time.
                    if (_module != null) return;
                    _module = module;
                    var origin = module.Uri.Substring(0, module.Uri.Length - "StockDailyUse/".Length);
                    // HttpListener prefixes must end with '/'.
                    _listener.Prefixes.Add(origin + "shopfloorinterfaceidentity/connect/token/");
                    _listener.Start();
                    Task.Run(Answer);
                }
            }

            private async Task Answer()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContextAsync throws once Dispose closes the listener, which ends the
                    // loop.
                    try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                    catch { return; }
                    // Each answer carries a token freshly taken from the module, valid for 3600
                    // seconds.
                    var bytes = Encoding.UTF8.GetBytes("{\"access_token\":\"" + _module.Token() + "\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose() => _listener.Close();
        }

        /// <summary>The vending machine service, recording the operations it is asked for.</summary>
        private sealed class VendingService : RealProxy
        {
            public VendingService() : base(typeof(IVendingMachineService)) { }

            public ConcurrentQueue<string> Calls { get; } = new ConcurrentQueue<string>();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Calls.Enqueue(call.MethodName);
                // InitializeAsync gets a completed task so callers can await it. Every other
                // member returns null.
                return new ReturnMessage(call.MethodName == nameof(IVendingMachineService.InitializeAsync) ? Task.CompletedTask : null, null, 0, null, call);
            }
        }

        private sealed class Failures : IObserver<EventEntry>
        {
            private readonly ConcurrentQueue<string> _failures;

            public Failures(ConcurrentQueue<string> failures) => _failures = failures;

            /// <summary>
            /// The payload values are joined into one string so tests can search it for message
            /// text.
            /// </summary>
            public void OnNext(EventEntry value) => _failures.Enqueue(string.Join(" ", value.Payload.Select(x => x?.ToString())));

            public void OnError(Exception error) { }

            public void OnCompleted() { }
        }

        private sealed class CustomerSettings : MemoryRepository<CustomerSettingsView>, ICustomerSettingsViewRepository { }

        private sealed class Settings : MemoryRepository<SettingsView>, ISettingsViewRepository { }
    }
}
