using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Model;
using System.Linq;
using System.Reflection;
using Autofac;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.Crosscutting;
using Eldatix.TorvaNia.AccessControl.DailyUse.Services.Validation;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Infrastructure;
using Xunit;

namespace TorvaNia.Services.Tests
{
    public class AccessControlTests
    {
        // In-memory stand-ins for the daily-use access-control repositories (SQL Server).
        private sealed class Users : IReadOnlyUserRepository
        {
            public readonly List<UserView> Items = new List<UserView>();
            public IQueryable<UserView> Get() => Items.AsQueryable();
            public UserView Get(string id) => Items.SingleOrDefault(x => x.Id == id);
            public bool Patch(UserView user) => true;
        }

        private sealed class Customers : ICustomerSettingsViewRepository
        {
            public readonly List<CustomerSettingsView> Items = new List<CustomerSettingsView>();
            public IQueryable<CustomerSettingsView> Get() => Items.AsQueryable();
            public CustomerSettingsView Get(string id) => Items.SingleOrDefault(x => x.Id == id);
            public void Add(CustomerSettingsView item) => Items.Add(item);
            public bool Update(CustomerSettingsView item, string id) => true;
            public bool Delete(string id) => false;
            public bool Delete(CustomerSettingsView item) => false;
            public string GetId() => null;
            public IReadOnlyCollection<string> GetIds(int count) => new string[0];
            public int DeleteAll(string[] idsExcludeFilter = null) => 0;
        }

        private sealed class Settings : ISettingsViewRepository
        {
            public readonly List<SettingsView> Items = new List<SettingsView>();
            public IQueryable<SettingsView> Get() => Items.AsQueryable();
            public SettingsView Get(string id) => Items.SingleOrDefault(x => x.Id == id);
        }

        [Fact]
        public void Password_reset_and_change_follow_the_customer_rules()
        {
            var users = new Users();
            users.Items.Add(new UserView { Id = "u1", CustomerId = 7, Name = @"acme\anna", Email = "Anna@Example.org" });
            var customers = new Customers();
            customers.Items.Add(new CustomerSettingsView { Id = "c7", CustomerId = 7, CustomerShortName = "acme" });
            var settings = new Settings();
            settings.Items.Add(new SettingsView { Id = "s7", CustomerId = 7, MinPasswordLength = 8 });

            var builder = new ContainerBuilder();
            builder.RegisterType<DailyUseUserValidationService>().As<IDailyUseUserValidationService>();
            builder.RegisterInstance(AccessControlEventSource.Log).As<AccessControlEventSource>();
            builder.RegisterInstance(users).As<IReadOnlyUserRepository>();
            builder.RegisterInstance(customers).As<ICustomerSettingsViewRepository>();
            builder.RegisterInstance(settings).As<ISettingsViewRepository>();

            using (var container = builder.Build())
            using (new Principal(7))
            {
                var validation = container.Resolve<IDailyUseUserValidationService>();

                // The user name is completed with the customer's short name; the e-mail matches ignoring case.
                Assert.False(validation.OnPasswordResetValidate("anna", "anna@example.org").IsCritical);
                Assert.False(validation.OnPasswordResetValidate(@"acme\anna", "ANNA@EXAMPLE.ORG").IsCritical);
                Assert.Equal("NonExistingUserEmailCombination", validation.OnPasswordResetValidate("anna", "other@example.org").Messages.Single().MessageKey);
                Assert.Equal("NonExistingUserEmailCombination", validation.OnPasswordResetValidate("bob", "anna@example.org").Messages.Single().MessageKey);
                Assert.Equal("MissingUserEmail", validation.OnPasswordResetValidate("anna", " ").Messages.Single().MessageKey);

                Assert.Equal("PasswordTooShort", validation.OnPasswordChangeValidate("u1", "short").Messages.Single().MessageKey);
                Assert.Equal("MissingPassword", validation.OnPasswordChangeValidate("u1", "").Messages.Single().MessageKey);
                Assert.False(validation.OnPasswordChangeValidate("u1", "long enough").IsCritical);
                Assert.Equal("NonExistingUser", validation.OnPasswordChangeValidate("u9", "long enough").Messages.Single().MessageKey);
            }
        }

        [Fact]
        public void One_time_credential_table_has_the_columns_its_filters_read()
        {
            var migration = new Eldatix.TorvaNia.AccessControl.DailyUse.Data.OneTimeCredentialAddedToSfiDb();
            migration.Up();
            var table = ((IEnumerable<MigrationOperation>)typeof(DbMigration).GetProperty("Operations", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(migration)).OfType<CreateTableOperation>().Single();

            // "DynamicFilter_OneTimeCredential_CustomerId" filters on the CustomerId column.
            Assert.All(table.Annotations.Keys, key => Assert.Contains(key.Split('_').Last(), table.Columns.Select(x => x.Name)));
        }
    }
}
