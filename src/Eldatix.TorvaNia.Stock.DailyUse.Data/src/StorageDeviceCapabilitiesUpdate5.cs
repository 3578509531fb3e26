namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Stock.Lookups;
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class StorageDeviceCapabilitiesUpdate5 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(StorageDeviceCapabilitiesUpdate5));

        string IMigrationMetadata.Id
        {
            get { return "201905161151068_StorageDeviceCapabilitiesUpdate5"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            Sql(string.Format("UPDATE [Stock].[StorageDevice] SET [Capabilities] = {0} WHERE [DeviceType] = {1}", (long)StorageDeviceType.DefaultCapabilities[string.Empty], (int)DeviceType.OpenStorageDevice));
			
			foreach (var mod in StorageDeviceType.DefaultCapabilities.Keys)
			{
				Sql(string.Format("UPDATE [Stock].[StorageDevice] SET [Capabilities] = {0} WHERE [Manufacturer] = '{1}'", (long)StorageDeviceType.DefaultCapabilities[mod], mod.Replace("'", "''")));
			}
        }
        
        public override void Down()
        {
        }
    }
}
