namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Stock.Lookups;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class updateCapabilitiesType : DbMigration
    {
        public override void Up()
        {
            AlterColumn("Stock.StorageDevice", "Capabilities", c => c.Long(nullable: false, defaultValue: 0));
            Sql($"UPDATE [Stock].[StorageDevice] SET [Capabilities] = {(long) StorageDeviceType.DefaultCapabilities[""]} WHERE [DeviceType] = {(int) DeviceType.OpenStorageDevice}");
            foreach (string manufacturer in StorageDeviceType.DefaultCapabilities.Keys)
            {
                Sql(
                    $"UPDATE [Stock].[StorageDevice] SET [Capabilities] = {(long) StorageDeviceType.DefaultCapabilities[manufacturer]} WHERE [Manufacturer] = '{manufacturer}'");
            }
        }

        public override void Down()
        {
        }
    }
}
