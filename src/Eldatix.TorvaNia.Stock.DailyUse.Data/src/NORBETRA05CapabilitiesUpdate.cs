namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Stock.Lookups;
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class NORBETRA05CapabilitiesUpdate : DbMigration
    {
        public override void Up()
        {
            // Only rows whose Manufacturer equals the NORBETRA05 key get its default capabilities;
            // other devices are untouched.
            Sql(string.Format(@"UPDATE [Stock].[StorageDevice] SET [Capabilities] = {0} WHERE [Manufacturer] = '{1}'",
                    ((long)StorageDeviceType.DefaultCapabilities[StorageDeviceType.VgsNorbetraL05]),
                    StorageDeviceType.VgsNorbetraL05.Replace("'", "''")
                ));
        }
        
        public override void Down()
        {
        }
    }
}
