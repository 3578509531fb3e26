namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class VendorItemIsNowOptional : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(VendorItemIsNowOptional));
        
        public override void Up()
        {
            AlterColumn("Stock.Item", "VendorId", c => c.String(maxLength: 50));
            AlterColumn("Stock.Item", "VendorOrderCode", c => c.String(maxLength: 50));
            AlterColumn("Stock.Item", "VendorPricePerPiece", c => c.Decimal(precision: 18, scale: 2));
            AlterColumn("Stock.Item", "VendorPurchasePackageQuantity", c => c.Int());
        }
        
        public override void Down()
        {
            AlterColumn("Stock.Item", "VendorPurchasePackageQuantity", c => c.Int(nullable: false));
            AlterColumn("Stock.Item", "VendorPricePerPiece", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("Stock.Item", "VendorOrderCode", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("Stock.Item", "VendorId", c => c.String(nullable: false, maxLength: 50));
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201710060538217_VendorItemIsNowOptional"; }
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
