/*
 * Sets storage device Capabilities from the StorageDeviceType.DefaultCapabilities map, first by
 * device type, then per manufacturer; Down reverts nothing.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    using Eldatix.TorvaNia.Stock.Lookups;

    public partial class StorageDeviceCapabilitiesUpdate : DbMigration
    {
        public override void Up()
        {
            this.Sql(string.Format("UPDATE [Stock].[StorageDevice] SET [Capabilities] = {0} WHERE [DeviceType] = {1}", (int)StorageDeviceType.DefaultCapabilities[""], 2));

            // These run after the device-type update, so their values win for rows matching both;
            // single quotes are doubled to keep each name a valid SQL literal.
            foreach (string manufacturer in StorageDeviceType.DefaultCapabilities.Keys)
            {
                this.Sql(string.Format("UPDATE [Stock].[StorageDevice] SET [Capabilities] = {0} WHERE [Manufacturer] = '{1}'", (int)StorageDeviceType.DefaultCapabilities[manufacturer], manufacturer.Replace("'", "''")));
            }
        }

        public override void Down()
        {
        }
    }
}
