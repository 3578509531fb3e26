namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Stock.Lookups;
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class StorageDeviceCapabilitiesIntroduced : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(StorageDeviceCapabilitiesIntroduced));
        
        string IMigrationMetadata.Id
        {
            get { return "201706300519373_StorageDeviceCapabilitiesIntroduced"; }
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
            AddColumn("Stock.StorageDevice", "Capabilities", c => c.Int(nullable: false));
            Sql($"UPDATE [Stock].[StorageDevice] SET [Capabilities] = {(int)StorageDeviceType.DefaultCapabilities[""]} WHERE [DeviceType] = {(int)DeviceType.OpenStorageDevice}");
            foreach (string manufacturer in StorageDeviceType.DefaultCapabilities.Keys)
                Sql($"UPDATE [Stock].[StorageDevice] SET [Capabilities] = {(int)StorageDeviceType.DefaultCapabilities[manufacturer]} WHERE [Manufacturer] = '{manufacturer.Replace("'", "''")}'");
        }
        
        public override void Down()
        {
            DropColumn("Stock.StorageDevice", "Capabilities");
        }
    }
}
