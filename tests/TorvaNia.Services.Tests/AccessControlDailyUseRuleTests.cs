using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Contracts.Integration;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Lookups;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Integration.Accessories.Client;
using TestSupport;
using Xunit;

namespace TorvaNia.Services.Tests
{
    /// <summary>
    /// The rules under the daily-use access-control jobs, through the module's own container (its
    /// DailyUseAccessControlContainerBuilder), with in-memory repositories in place of the daily-use database.
    /// </summary>
    public class AccessControlDailyUseRuleTests : IDisposable
    {
        /// <summary>
        /// Each repository interface is backed by MemoryRepository, so tests fill and inspect Items
        /// directly.
        /// </summary>
        private sealed class UserKeys : MemoryRepository<UserKey>, IUserKeyRepository { }

        private sealed class DailyUseUserKeys : MemoryRepository<DailyUseUserKey>, IDailyUseUserKeyRepository { }

        private sealed class OneTimeCredentials : MemoryRepository<OneTimeCredential>, IOneTimeCredentialRepository { }

        private sealed class Customers : MemoryRepository<CustomerSettingsView>, ICustomerSettingsViewRepository { }

        /// <summary>
        /// Keeps every mail it is handed and always reports it as sent, with no fail reason.
        /// </summary>
        private sealed class Emails : List<Email>, IEmailHandler
        {
            public bool HandleEmail(Email email) => HandleEmail(email, out _);

            public bool HandleEmail(Email email, out string failReason)
            {
                Add(email);
                failReason = null;
                return true;
            }
        }

        /// <summary>
        /// The accessories integration service: its login methods, or unreachable while there are none.
        /// </summary>
        private sealed class Accessories : IAccessoriesIntegrationClientFactory, IAccessoriesIntegrationClient
        {
            public DailyUseUserKeyType[] LoginMethods;
            public IAccessoriesIntegrationClient Create() => this;
            public Task ReceiveCardDataAsync(string data) => throw new NotSupportedException();
            public Task<DailyUseUserKeyType[]> GetLoginMethodsAsync() =>
                LoginMethods != null ? Task.FromResult(LoginMethods) : throw new HttpRequestException("No connection could be made");
        }

        private readonly UserKeys _userKeys = new UserKeys();
        private readonly DailyUseUserKeys _dailyUseUserKeys = new DailyUseUserKeys();
        private readonly OneTimeCredentials _oneTimeCredentials = new OneTimeCredentials();
        private readonly Users _users = new Users();
        private readonly Customers _customers = new Customers();
        private readonly Emails _emails = new Emails();
        private readonly Accessories _accessories = new Accessories();
        /// <summary>
        /// Each test gets a folder of its own, deleted in Dispose.
        /// </summary>
        private readonly string _storageFolder = Path.Combine(Path.GetTempPath(), "AccessControlDailyUse.RuleTests-" + Guid.NewGuid().ToString("N"));
        private readonly ShopFloorAndApexServer _server = new ShopFloorAndApexServer();
        private readonly IContainer _container;
        private readonly ILifetimeScope _scope;
        /// <summary>
        /// Captured before the constructor replaces the principal, and restored in Dispose.
        /// </summary>
        private readonly System.Security.Principal.IPrincipal _previousPrincipal = Thread.CurrentPrincipal;

        public AccessControlDailyUseRuleTests()
        {
            // The login events and the Apex API go to the server of the test, on 127.0.0.1.
            ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri = _server.BaseUri;
            ConnectivitySettings.Instance.ApexAPIBaseUri = _server.BaseUri + "/apex/";
            // CD storage goes to the file system, into the test's own temporary folder.
            CDStorageSettings.Instance.Accounts = new CDAccounts { Storage = new CDStorage { Type = "FileSystem", ConnectionString = _storageFolder } };
            // This is the signed-in user. It carries customer 1 (the customer of the
            // password-reset test), the Apex client credentials, and the name "tester" that the
            // user-settings test looks up.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[]
            {
                new Claim(Eldatix.TorvaNia.Security.Claims.CustomerId, "1"),
                new Claim(Eldatix.TorvaNia.Security.Claims.ApexClientId, "apex-rules-client"),
                new Claim(Eldatix.TorvaNia.Security.Claims.ApexClientSecret, "apex-secret"),
                new Claim(ClaimTypes.Name, "tester")
            }, "test"));

            _container = new DailyUseAccessControlContainerBuilder().CreateContainer(false);
            // Registrations in this child scope take precedence over the container's for the same
            // services. Services resolved from the scope therefore get the in-memory repositories,
            // the mail list and the accessories factory.
            _scope = _container.BeginLifetimeScope(builder =>
            {
                builder.RegisterInstance(_userKeys).As<IUserKeyRepository>();
                builder.RegisterInstance(_dailyUseUserKeys).As<IDailyUseUserKeyRepository>();
                builder.RegisterInstance(_oneTimeCredentials).As<IOneTimeCredentialRepository>();
                builder.RegisterInstance(_users).As<IReadOnlyUserRepository>();
                builder.RegisterInstance(_customers).As<ICustomerSettingsViewRepository>();
                builder.RegisterInstance(_emails).As<IEmailHandler>();
                builder.RegisterInstance(_accessories).As<IAccessoriesIntegrationClientFactory>();
            });
        }

        public void Dispose()
        {
            // The scope is disposed before the container it was begun from.
            _scope.Dispose();
            _container.Dispose();
            _server.Dispose();
            Thread.CurrentPrincipal = _previousPrincipal;
            if (Directory.Exists(_storageFolder)) Directory.Delete(_storageFolder, true);
        }

        /// <summary>
        /// Lists the keys the service shows as "id=number", ordered by id, e.g. "k1=222,k2=500".
        /// </summary>
        private static string Numbers(IDailyUseUserKeyService service) =>
            string.Join(",", service.GetEntitiesViews().OrderBy(x => x.Id).Select(x => x.Id + "=" + x.Number));

        [Fact]
        public void Device_key_overrides_the_master_key_until_the_master_changes()
        {
            // k1 is at version 3; the device key saved below links to that version.
            _userKeys.Items.Add(new UserKey { Id = "k1", Version = 3, Number = "111", Type = DailyUseUserKeyType.Rfid, UserId = "u1" });
            _userKeys.Items.Add(new UserKey { Id = "k2", Version = 1, Number = "500", Type = DailyUseUserKeyType.Cardholder, UserId = "u2" });
            var service = _scope.Resolve<IDailyUseUserKeyService>();

            // A key saved on the device takes the id of the master key it matches and remembers its version.
            var deviceKey = new DailyUseUserKey { Number = "111", Type = DailyUseUserKeyType.Rfid, UserId = "u1" };
            ((Eldatix.TorvaNia.AccessControl.DailyUse.Services.DailyUseUserKeyService)service).AddOrUpdate(deviceKey);
            Assert.Equal("k1", deviceKey.Id);
            Assert.Equal(3, deviceKey.LinkedEntityVersion);

            // Saved against the master's version, the device's key wins (k1 renumbered on the device).
            deviceKey.Number = "222";
            Assert.Equal("k1=222,k2=500", Numbers(service));

            // A newer master version wins over the device's key.
            _userKeys.Items[0].Version = 4;
            _userKeys.Items[0].Number = "333";
            Assert.Equal("k1=333,k2=500", Numbers(service));

            // A key deleted on the device is left out while its deletion is the newest entry.
            _dailyUseUserKeys.Items.Add(new DailyUseUserKey { Id = "k2", LinkedEntityVersion = 1, Number = "500", Type = DailyUseUserKeyType.Cardholder, UserId = "u2", IsDeleted = true });
            Assert.Equal("k1=333", Numbers(service));
        }

        [Fact]
        public void A_new_key_number_must_not_be_used_by_a_current_key()
        {
            _userKeys.Items.Add(new UserKey { Id = "k1", Version = 1, Number = "111", Type = DailyUseUserKeyType.Rfid, UserId = "u1" });
            // Deleted on the device; no master key has the number 222, so it is free.
            _dailyUseUserKeys.Items.Add(new DailyUseUserKey { Id = "k2", LinkedEntityVersion = 0, Number = "222", Type = DailyUseUserKeyType.Cardholder, UserId = "u2", IsDeleted = true });
            var validation = _scope.Resolve<IDailyUseUserKeyValidationService>();

            // The number counts whatever the key type; a deleted key's number is free again.
            Assert.Equal("UserKeyNumberForTypeDuplicate", validation.ValidateBeforeAdd(new DailyUseUserKey { Number = "111", Type = DailyUseUserKeyType.Cardholder, UserId = "u3" }).Messages.Single().MessageKey);
            Assert.False(validation.ValidateBeforeAdd(new DailyUseUserKey { Number = "222", Type = DailyUseUserKeyType.Cardholder, UserId = "u3" }).IsCritical);
        }

        [Fact]
        public void One_time_access_is_granted_by_key_type_and_consumed_once()
        {
            _userKeys.Items.Add(new UserKey { Id = "k1", Version = 1, Number = "C1", Type = DailyUseUserKeyType.Cardholder, UserId = "u1" });
            _userKeys.Items.Add(new UserKey { Id = "k2", Version = 1, Number = "R1", Type = DailyUseUserKeyType.Rfid, UserId = "u2" });
            _users.Items.Add(new UserView { Id = "u1", Name = @"acme\anna" });
            _users.Items.Add(new UserView { Id = "u2", Name = @"acme\bob" });
            var service = _scope.Resolve<IDailyUseUserKeyService>();

            // A Cardholder key gives Coges access; an Rfid key gives card-reader access.
            var coges = service.CreateOneTimeAccess("C1", DailyUseUserKeyType.Cardholder);
            Assert.Equal(("u1", AuthenticationMethod.Coges), (coges.UserId, coges.Method));
            var card = service.CreateOneTimeAccess("R1", DailyUseUserKeyType.Rfid);
            Assert.Equal(("u2", AuthenticationMethod.CardReader), (card.UserId, card.Method));

            // The type must match too; no fingerprint reader library is installed, so no fingerprint matches.
            Assert.Equal("UserKeyNoMatchFound", Assert.Throws<OneTimeAccessException>(() => service.CreateOneTimeAccess("C1", DailyUseUserKeyType.Rfid)).Message);
            Assert.Equal("UserKeyNoMatchFound", Assert.Throws<OneTimeAccessException>(() => service.CreateOneTimeAccess("F1", DailyUseUserKeyType.Biometric)).Message);

            // A wrong password leaves the credential for another try; the right one uses it up.
            Assert.Null(service.ConsumeOneTimeAccess(coges.Id, "wrong"));
            Assert.Same(coges, service.ConsumeOneTimeAccess(coges.Id, coges.Password));
            Assert.Null(service.ConsumeOneTimeAccess(coges.Id, coges.Password));
            // Only the card's credential is left: the used one was removed, and the wrong try
            // removed nothing.
            Assert.Equal(new[] { card.Id }, _oneTimeCredentials.Items.Select(x => x.Id));
        }

        [Fact]
        public void Password_reset_mails_the_temporary_password_it_stores_and_a_change_stores_the_new_one()
        {
            // Customer 1 is the signed-in user's customer; its short name "acme" turns "anna" into
            // acme\anna.
            _customers.Items.Add(new CustomerSettingsView { Id = "c1", CustomerId = 1, CustomerShortName = "acme" });
            var user = new UserView { Id = "u1", CustomerId = 1, Name = @"acme\anna", Email = "anna@example.org", Password = "old" };
            _users.Items.Add(user);
            var service = _scope.Resolve<IDailyUseUserService>();

            // The name is completed with the customer's short name; the user must change the mailed password at the next login.
            Assert.True(service.ResetPassword("anna"));
            var mail = _emails.Single();
            Assert.Equal(new[] { "anna@example.org" }, mail.To);
            // The password is HTML-encoded in the mail body, so it is decoded before hashing; the
            // user holds its SHA-1 hash.
            var temporary = WebUtility.HtmlDecode(Regex.Match(mail.Body, "temporary password is: (.+?)</p>").Groups[1].Value);
            Assert.Equal((Cryptography.ComputeSha1Hash(temporary), true), (user.Password, user.ResetPasswordDuringNextLogin));
            // There is no user acme\bob, so the reset fails and no mail is sent.
            Assert.False(service.ResetPassword("bob"));

            Assert.True(service.ChangePassword("u1", "new secret"));
            Assert.Equal((Cryptography.ComputeSha1Hash("new secret"), false), (user.Password, user.ResetPasswordDuringNextLogin));
            // An unknown user id is refused, and neither password change sends a mail.
            Assert.False(service.ChangePassword("u9", "new secret"));
            Assert.Single(_emails);
        }

        [Fact]
        public void Authentication_methods_are_the_accessories_login_methods_marked_active_by_the_current_keys()
        {
            _userKeys.Items.Add(new UserKey { Id = "k1", Version = 1, Number = "R1", Type = DailyUseUserKeyType.Rfid, UserId = "u1" });
            _userKeys.Items.Add(new UserKey { Id = "k2", Version = 1, Number = "C1", Type = DailyUseUserKeyType.Cardholder, UserId = "u2" });
            // Deleted on the device against the master's current version 1, so k2 counts as
            // deleted.
            _dailyUseUserKeys.Items.Add(new DailyUseUserKey { Id = "k2", LinkedEntityVersion = 1, Number = "C1", Type = DailyUseUserKeyType.Cardholder, UserId = "u2", IsDeleted = true });
            _accessories.LoginMethods = new[] { DailyUseUserKeyType.Cardholder, DailyUseUserKeyType.Rfid, DailyUseUserKeyType.Biometric };
            var service = _scope.Resolve<IDailyUseUserKeyService>();

            // One "type=active" entry per accessories login method, in the order the accessories
            // service returns them.
            string Methods(string userId) => string.Join(",", service.GetAuthenticationMethods("Device1", userId).Select(x => x.Type + "=" + x.IsActive));

            // Any user's key makes its type active, or only the given user's; a key deleted on the device counts for none.
            Assert.Equal("Cardholder=False,Rfid=True,Biometric=False", Methods(null));
            // u2's only key is deleted, so nothing is active for u2.
            Assert.Equal("Cardholder=False,Rfid=False,Biometric=False", Methods("u2"));

            // Without the accessories service there is no method.
            _accessories.LoginMethods = null;
            Assert.Equal("", Methods(null));
        }

        [Fact]
        public void User_settings_are_the_stored_ones_of_the_signed_in_user_else_the_defaults()
        {
            // The name matches the principal's name claim; Get(null) and InsertOrUpdate(null, ...)
            // act on the signed-in user.
            _users.Items.Add(new UserView { Id = "u1", Name = "tester" });
            var service = _scope.Resolve<IUserSettingsService>();

            // Nothing is stored yet, so the defaults come back, with RememberLastDevice off.
            Assert.False(service.Get(null).RememberLastDevice);
            service.InsertOrUpdate(null, new UserSettings { RememberLastDevice = true });
            Assert.True(service.Get(null).RememberLastDevice);
        }

        [Fact]
        public void Trajectory_users_follow_the_daily_use_users_and_their_card_keys()
        {
            _users.Items.Add(new UserView { Id = "u1", Name = @"acme\anna", UserGroup = new UserGroupView { Name = "Pickers" } });
            _users.Items.Add(new UserView { Id = "u2", Name = @"acme\bob", UserGroup = new UserGroupView { Name = "Pickers" } });
            _users.Items.Add(new UserView { Id = "u3", Name = @"acme\gone", UserGroup = new UserGroupView { Name = "Pickers" }, IsDeleted = true });
            _userKeys.Items.Add(new UserKey { Id = "k1", Version = 1, Number = "R1", Type = DailyUseUserKeyType.Rfid, UserId = "u1" });
            // A fingerprint key is not a card key, so u2 gets no badge number.
            _userKeys.Items.Add(new UserKey { Id = "k2", Version = 1, Number = "F1", Type = DailyUseUserKeyType.Fingerprint, UserId = "u2" });
            // u2 is in Apex under the group Admins; u3 is active in Apex though deleted here; u1
            // is not in Apex at all.
            _server.ApexUsers["u2"] = ApexUser("u2", "Admins", @"acme\bob", null, true);
            _server.ApexUsers["u3"] = ApexUser("u3", "Pickers", @"acme\gone", null, true);

            _scope.Resolve<ITrajectoryUserSynchronizationService>().SynchronizeUsersAsync("SN1").Wait();

            // New user created with the card key as badge, changed group updated, deleted user deactivated.
            Assert.Equal(Describe(ApexUser("u1", "Pickers", @"acme\anna", "R1", true)), Describe(_server.ApexUsers["u1"]));
            Assert.Equal(Describe(ApexUser("u2", "Pickers", @"acme\bob", null, true)), Describe(_server.ApexUsers["u2"]));
            Assert.Equal(Describe(ApexUser("u3", "Pickers", @"acme\gone", null, false)), Describe(_server.ApexUsers["u3"]));
            // A client-credentials token was requested from the Apex token endpoint on the test
            // server.
            Assert.Contains(_server.Requests, x => x.StartsWith("POST /apex/token?grant_type=client_credentials "));
        }

        /// <summary>
        /// Flattens a user to its compared fields, e.g.
        /// TorvaNiaUser|Pickers|acme\anna|u1|R1|ACTIVE; a null badge gives an empty field.
        /// </summary>
        private static string Describe(string apexUser)
        {
            var user = Newtonsoft.Json.Linq.JObject.Parse(apexUser);
            var attributes = user["deviceAccessAttrs"];
            return string.Join("|", user["firstName"], user["middleName"], user["lastName"], attributes["employeeId"], attributes["badgeNumber"], attributes["passportStatus"]);
        }

        /// <summary>
        /// Builds a user as the Apex server holds it: the group in middleName, the login name in
        /// lastName, and activity as passportStatus ACTIVE or INACTIVE.
        /// </summary>
        private static string ApexUser(string employeeId, string group, string name, string badge, bool active) =>
            Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                firstName = "TorvaNiaUser",
                middleName = group,
                lastName = name,
                deviceAccessAttrs = new { employeeId, badgeNumber = badge, passportStatus = active ? "ACTIVE" : "INACTIVE" }
            });
    }
}
