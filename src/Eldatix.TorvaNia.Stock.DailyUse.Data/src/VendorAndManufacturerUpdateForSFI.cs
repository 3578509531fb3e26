namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Infrastructure.EntityFramework.Indexes;
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class VendorAndManufacturerUpdateForSFI : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(VendorAndManufacturerUpdateForSFI));

        string IMigrationMetadata.Id
        {
            get { return "201905060748154_VendorAndManufacturerUpdateForSFI"; }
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
            AddColumn("Stock.Item", "VendorName", c => c.String(maxLength: 100));
            AddColumn("Stock.Item", "VendorExternalId", c => c.String(maxLength: 100));
            AddColumn("Stock.Item", "ManufacturerName", c => c.String(maxLength: 100));
            AddColumn("Stock.Item", "ManufacturerExternalId", c => c.String(maxLength: 100));


            Sql(@"delete from [Stock].[VendorSettings] where IsDeleted = 0 and InternalId not in (select min(InternalId) from [Stock].[VendorSettings] where IsDeleted = 0 group by Id, CustomerId)");
            Sql(@"delete from [Stock].[ManufacturerSettings] where IsDeleted = 0 and InternalId not in (select min(InternalId) from [Stock].[ManufacturerSettings] where IsDeleted = 0 group by Id, CustomerId)");

            this.CreateEntityUniqueIndex("UQ_VendorSettings_BusinessId", "Stock", "VendorSettings");
            this.CreateEntityUniqueIndex("UQ_ManufacturerSettings_BusinessId", "Stock", "ManufacturerSettings");
        }
        
        public override void Down()
        {
            DropColumn("Stock.Item", "ManufacturerExternalId");
            DropColumn("Stock.Item", "ManufacturerName");
            DropColumn("Stock.Item", "VendorExternalId");
            DropColumn("Stock.Item", "VendorName");
        }
    }
}
