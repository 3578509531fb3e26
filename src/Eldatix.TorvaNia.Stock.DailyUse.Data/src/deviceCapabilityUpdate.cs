using Eldatix.TorvaNia.Stock.Lookups;
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class deviceCapabilityUpdate : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(deviceCapabilityUpdate));
        
        public override void Up()
        {
            Sql(string.Format(
                "UPDATE [Stock].[StorageDevice] SET [Capabilities] = {0} WHERE [DeviceType] = {1} AND [Manufacturer] = '{2}'",
                (int)StorageDeviceType.DefaultCapabilities["GenericDrawer"],
                1,
                "GenericDrawer"));
        }
        
        public override void Down()
        {
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201711031138214_deviceCapabilityUpdate"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
