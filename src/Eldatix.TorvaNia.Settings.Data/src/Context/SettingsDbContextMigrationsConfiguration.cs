/*
 * Configures code-first migrations for SettingsDbContext and, after migrating, seeds a fixed list
 * of setting groups. The constructor fixes the migration settings, and Seed passes straight to
 * SeedData. SeedData handles each group in the same three steps: AddOrIgnore with a new
 * SettingGroup, SaveChanges, then a Single query by Id that replaces the local variable with the
 * stored row. Each group is saved before the next one is built, so a failure part way through
 * leaves the earlier groups in the database.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Settings.Contracts;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Eldatix.TorvaNia.Settings.Data.Context
{
    /// <summary>
    /// This is a sealed configuration bound to SettingsDbContext; the migrations runner reads the
    /// settings made in its constructor and then calls Seed.
    /// </summary>
    public sealed class SettingsDbContextMigrationsConfiguration : DbMigrationsConfiguration<SettingsDbContext>
    {
        public SettingsDbContextMigrationsConfiguration()
        {
            // With automatic migrations off, any model change needs an explicit code-based
            // migration before the database can be brought up to date.
            AutomaticMigrationsEnabled = false;
            // Tags this context's rows in the migration history table with the context's full type
            // name, so renaming or moving the class changes which history rows it matches.
            ContextKey = typeof(SettingsDbContext).FullName;
            // This is the timeout in seconds for the commands migrations run: 180 means three
            // minutes per command.
            CommandTimeout = 180;
        }

        /// <summary>
        /// Entity Framework calls Seed after applying migrations, which can happen on every update,
        /// so the seeding has to cope with rows that already exist.
        /// </summary>
        protected override void Seed(SettingsDbContext context)
        {
            SeedData(context);
        }

        /// <summary>
        /// Each group is identified by its string Id, which is also what the lookup after each save
        /// matches on; the Ids and their order are fixed here.
        /// </summary>
        private static void SeedData(SettingsDbContext context)
        {
            var generalSettings = new SettingGroup
            {
                Id = "GeneralSettings",
                Name = "General settings"
            };
            // AddOrIgnore receives the whole new group; whatever it does with an existing row, the
            // Single query below reads back what is stored under this Id.
            context.SettingGroups.AddOrIgnore(generalSettings);
            // Saving before the query makes a newly added row visible to it, because the query
            // runs against the database rather than the change tracker.
            context.SaveChanges();

            // Single throws if no row or more than one row has this Id, so the seed stops here
            // when the group was neither added nor already present.
            generalSettings = context.SettingGroups.Single(x => x.Id == generalSettings.Id);


            // The remaining groups repeat the same add, save and read-back steps, and each one
            // finishes before the next starts.
            var diagnosticsSettings = new SettingGroup
            {
                Id = "DiagnosticsSettings",
                Name = "Diagnostics settings"
            };
            context.SettingGroups.AddOrIgnore(diagnosticsSettings);
            context.SaveChanges();

            diagnosticsSettings = context.SettingGroups.Single(x => x.Id == diagnosticsSettings.Id);

            // Unlike the other Ids, this one ends in Group, so any code that looks up this group
            // must use this exact string.
            var customerSettings = new SettingGroup
            {
                Id = "CustomerSettingsGroup",
                Name = "Customer settings"
            };
            context.SettingGroups.AddOrIgnore(customerSettings);
            context.SaveChanges();

            customerSettings = context.SettingGroups.Single(x => x.Id == customerSettings.Id);

            var itemSettings = new SettingGroup
            {
                Id = "ItemSettings",
                Name = "Item settings"
            };
            context.SettingGroups.AddOrIgnore(itemSettings);
            context.SaveChanges();

            itemSettings = context.SettingGroups.Single(x => x.Id == itemSettings.Id);

            var itemDefaultValues = new SettingGroup
            {
                Id = "ItemDefaultValues",
                Name = "Item default values"
            };
            context.SettingGroups.AddOrIgnore(itemDefaultValues);
            context.SaveChanges();

            itemDefaultValues = context.SettingGroups.Single(x => x.Id == itemDefaultValues.Id);

            var deviceDefaultValues = new SettingGroup
            {
                Id = "DeviceDefaultValues",
                Name = "Device default values"
            };
            context.SettingGroups.AddOrIgnore(deviceDefaultValues);
            context.SaveChanges();

            deviceDefaultValues = context.SettingGroups.Single(x => x.Id == deviceDefaultValues.Id);

            var stockSettings = new SettingGroup
            {
                Id = "StockSettings",
                Name = "Stock settings"
            };
            context.SettingGroups.AddOrIgnore(stockSettings);
            context.SaveChanges();

            stockSettings = context.SettingGroups.Single(x => x.Id == stockSettings.Id);

            var cloudDeviceSettings = new SettingGroup
            {
                Id = "CloudDeviceSettings",
                Name = "Cloud device settings"
            };
            context.SettingGroups.AddOrIgnore(cloudDeviceSettings);
            context.SaveChanges();

            cloudDeviceSettings = context.SettingGroups.Single(x => x.Id == cloudDeviceSettings.Id);

            var inventorySettings = new SettingGroup
            {
                Id = "InventorySettings",
                Name = "Inventory settings"
            };
            context.SettingGroups.AddOrIgnore(inventorySettings);
            context.SaveChanges();

            inventorySettings = context.SettingGroups.Single(x => x.Id == inventorySettings.Id);

            var pickingSettings = new SettingGroup
            {
                Id = "PickingSettings",
                Name = "Picking settings"
            };
            context.SettingGroups.AddOrIgnore(pickingSettings);
            context.SaveChanges();

            pickingSettings = context.SettingGroups.Single(x => x.Id == pickingSettings.Id);

            var purchaseSettings = new SettingGroup
            {
                Id = "PurchaseSettings",
                Name = "Purchase settings"
            };
            context.SettingGroups.AddOrIgnore(purchaseSettings);
            context.SaveChanges();

            purchaseSettings = context.SettingGroups.Single(x => x.Id == purchaseSettings.Id);

            var accessControlSettings = new SettingGroup
            {
                Id = "AccessControlSettings",
                Name = "Access control settings"
            };
            context.SettingGroups.AddOrIgnore(accessControlSettings);
            context.SaveChanges();

            accessControlSettings = context.SettingGroups.Single(x => x.Id == accessControlSettings.Id);

            var globalLineSettings = new SettingGroup
            {
                Id = "GlobalLineConnectionSettings",
                Name = "GlobalLine connection settings"
            };
            context.SettingGroups.AddOrIgnore(globalLineSettings);
            context.SaveChanges();

            globalLineSettings = context.SettingGroups.Single(x => x.Id == globalLineSettings.Id);

            var toolsUnitedConnectionSettings = new SettingGroup
            {
                Id = "ToolsUnitedConnectionSettings",
                Name = "Tools United settings"
            };
            context.SettingGroups.AddOrIgnore(toolsUnitedConnectionSettings);
            context.SaveChanges();

            toolsUnitedConnectionSettings = context.SettingGroups.Single(x => x.Id == toolsUnitedConnectionSettings.Id);

            var mitedorImportSettings = new SettingGroup
            {
                Id = "MitedorImportSettings",
                Name = "Mitedor import settings"
            };
            context.SettingGroups.AddOrIgnore(mitedorImportSettings);
            context.SaveChanges();

            mitedorImportSettings = context.SettingGroups.Single(x => x.Id == mitedorImportSettings.Id);

            var valviliaImportSettings = new SettingGroup
            {
                Id = "ValviliaImportSettings",
                Name = "Valvilia import settings"
            };
            context.SettingGroups.AddOrIgnore(valviliaImportSettings);
            context.SaveChanges();

            valviliaImportSettings = context.SettingGroups.Single(x => x.Id == valviliaImportSettings.Id);

            // Two separate groups carry the Tools United display prefix, with the Ids
            // ToolsUnitedConnectionSettings and ToolsUnitedImportSettings, so their lookups never
            // collide.
            var tuImportSettings = new SettingGroup
            {
                Id = "ToolsUnitedImportSettings",
                Name = "Tools United import settings"
            };
            context.SettingGroups.AddOrIgnore(tuImportSettings);
            context.SaveChanges();

            tuImportSettings = context.SettingGroups.Single(x => x.Id == tuImportSettings.Id);

            var zalviviaImportSettings = new SettingGroup
            {
                Id = "ZalviviaImportSettings",
                Name = "Zalvivia import settings"
            };
            context.SettingGroups.AddOrIgnore(zalviviaImportSettings);
            context.SaveChanges();

            // This is the last read-back; once it returns, all eighteen groups exist in the
            // database under their Ids.
            zalviviaImportSettings = context.SettingGroups.Single(x => x.Id == zalviviaImportSettings.Id);
        }
    }
}
