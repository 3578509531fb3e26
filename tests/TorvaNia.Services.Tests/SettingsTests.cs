using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Model;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Web.Http.Results;
using Autofac;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Settings.Administration.Services;
using Eldatix.TorvaNia.Settings.Controllers;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Crosscutting;
using Eldatix.TorvaNia.Settings.Services.Validation;
using Xunit;

namespace TorvaNia.Services.Tests
{
    public class SettingsTests
    {
        // In-memory stand-in for 066's GridSettingsRepository (SQL Server).
        private sealed class InMemoryGridSettingsRepository : IGridSettingsRepository
        {
            public readonly List<GridSettings> Items = new List<GridSettings>();
            public IQueryable<GridSettings> Get() => Items.AsQueryable();
            public GridSettings Get(string id) => Items.SingleOrDefault(x => x.Id == id);
            public void Add(GridSettings item) => Items.Add(item);
            public bool Update(GridSettings item, string id) => true;
            public bool Delete(string id) => Items.RemoveAll(x => x.Id == id) > 0;
            public bool Delete(GridSettings item) => Items.Remove(item);
            public string GetId() => System.Guid.NewGuid().ToString();
            public IReadOnlyCollection<string> GetIds(int count) => Enumerable.Range(0, count).Select(x => GetId()).ToList();
            public int DeleteAll(string[] idsExcludeFilter = null) => Items.RemoveAll(x => idsExcludeFilter == null || !idsExcludeFilter.Contains(x.Id));
        }

        private sealed class InMemoryCustomerSettingsRepository : ICustomerSettingsRepository
        {
            public IQueryable<CustomerSettings> Get() => Enumerable.Empty<CustomerSettings>().AsQueryable();
            public CustomerSettings Get(string id) => null;
            public void Add(CustomerSettings item) { }
            public bool Update(CustomerSettings item, string id) => false;
            public bool Delete(string id) => false;
            public bool Delete(CustomerSettings item) => false;
            public string GetId() => System.Guid.NewGuid().ToString();
            public IReadOnlyCollection<string> GetIds(int count) => Enumerable.Range(0, count).Select(x => GetId()).ToList();
            public int DeleteAll(string[] idsExcludeFilter = null) => 0;
        }

        [Fact]
        public void A_customer_without_a_logo_gets_the_placeholder_image()
        {
            var controller = new CustomerSettingsController(new CustomerSettingsService(new InMemoryCustomerSettingsRepository(), new ObjectCopier()));

            var response = ((ResponseMessageResult)controller.GetCustomerLogo()).Response;

            Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, response.Content.ReadAsByteArrayAsync().Result.Take(4));
        }

        [Fact]
        public void Grid_layout_needs_a_name_and_grid_name_unique_per_user()
        {
            var repository = new InMemoryGridSettingsRepository();
            repository.Items.Add(new GridSettings { Id = "g1", Name = "Mine", GridName = "Items", CreatedBy = "tester" });
            repository.Items.Add(new GridSettings { Id = "g2", Name = "Theirs", GridName = "Items", CreatedBy = "other" });

            // Registered as 009's SettingsModuleContainerBuilder registers it.
            var builder = new ContainerBuilder();
            builder.RegisterType<GridSettingsValidationService>().As<IGridSettingsValidationService>();
            builder.RegisterInstance(SettingsEventSource.Log).As<SettingsEventSource>();
            builder.RegisterInstance(repository).As<IGridSettingsRepository>();

            using (var container = builder.Build())
            using (new Principal(7))
            {
                var validation = container.Resolve<IGridSettingsValidationService>();

                Assert.Equal("MissingName", validation.ValidateBeforeAdd(new GridSettings { Id = "n", Name = " ", GridName = "Items" }).Messages.Single().MessageKey);
                Assert.Equal("MissingGridName", validation.ValidateBeforeAdd(new GridSettings { Id = "n", Name = "New" }).Messages.Single().MessageKey);
                Assert.Equal("ExistingNameGridNameCombination", validation.ValidateBeforeAdd(new GridSettings { Id = "n", Name = "Mine", GridName = "Items" }).Messages.Single().MessageKey);
                Assert.False(validation.ValidateBeforeAdd(new GridSettings { Id = "n", Name = "Theirs", GridName = "Items" }).IsCritical);
                Assert.False(validation.ValidateBeforeUpdate("g1", new GridSettings { Id = "g1", Name = "Mine", GridName = "Items" }).IsCritical);
            }
        }

        [Fact]
        public void Admin_portal_privileges_table_has_the_columns_its_filters_read()
        {
            var migration = new Eldatix.TorvaNia.Settings.Data.Context.settings_adminPortalPrivileges();
            migration.Up();
            var table = ((IEnumerable<MigrationOperation>)typeof(DbMigration).GetProperty("Operations", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(migration)).OfType<CreateTableOperation>().Single();

            // "DynamicFilter_AdminPortalPrivileges_IsDeleted" filters on the IsDeleted column.
            Assert.All(table.Annotations.Keys, key => Assert.Contains(key.Split('_').Last(), table.Columns.Select(x => x.Name)));
        }
    }
}
