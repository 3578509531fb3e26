/*
 * Reapplies DefaultCapabilities to Stock.StorageDevice. The OpenStorage default goes to DeviceType
 * 2 rows, and then every manufacturer key's value goes to rows with that Manufacturer, so later
 * key matches override the DeviceType update.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Stock.Lookups;
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class StorageDeviceCapabilitiesUpdate4 : DbMigration
    {
        public override void Up()
        {
            Sql(string.Format(@"UPDATE [Stock].[StorageDevice] SET [Capabilities] = {0} WHERE [DeviceType] = {1}",
                        (long)StorageDeviceType.DefaultCapabilities[StorageDeviceType.OpenStorage],
                        2
                    ));
            // Single quotes in each key are doubled so it stays a valid SQL string literal.
            foreach (var manufacturer in StorageDeviceType.DefaultCapabilities.Keys) {
                Sql(string.Format(@"UPDATE [Stock].[StorageDevice] SET [Capabilities] = {0} WHERE [Manufacturer] = '{1}'",
                    (long)StorageDeviceType.DefaultCapabilities[manufacturer],
                    manufacturer.Replace("'", "''")
                ));
            }
        }
        
        public override void Down()
        {
        }
    }
}
