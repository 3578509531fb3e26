using System.CodeDom.Compiler;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.Resources;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class VendorCurrencyRelatedMigrations : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(VendorCurrencyRelatedMigrations));

        string IMigrationMetadata.Id
        {
            get { return "202204111121458_VendorCurrencyRelatedMigrations"; }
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
            AddColumn("Stock.ItemAction", "PurchaseTotalPrice", c => c.Decimal(precision: 36, scale: 18, nullable: true));
            AddColumn("Stock.DailyUseItemAction", "PurchaseTotalPrice", c => c.Decimal(precision: 36, scale: 18, nullable: true));
            AddColumn("Stock.ItemActionQuantity", "PurchaseTotalPrice", c => c.Decimal(precision: 36, scale: 18, nullable: true));
            AddColumn("Stock.VendorSettings", "Currency", c => c.String(nullable: true));
            AddColumn("Stock.VendorSettings", "CurrencyRationFrom", c => c.Decimal(precision: 18, scale: 2, nullable: true));
            AddColumn("Stock.VendorSettings", "CurrencyRationTo", c => c.Decimal(precision: 18, scale: 2, nullable: true));
            AddColumn("Stock.VendorSettings", "CurrencyPosition", c => c.Int(nullable: true));
            AlterColumn("Stock.ItemAction", "TotalPrice", c => c.Decimal(precision: 36, scale: 18));
            AlterColumn("Stock.DailyUseItemAction", "TotalPrice", c => c.Decimal(precision: 36, scale: 18));
            AlterColumn("Stock.ItemActionQuantity", "TotalPrice", c => c.Decimal(precision: 36, scale: 18));
            Sql(@"
                  UPDATE [Stock].[ItemAction] SET [PurchaseTotalPrice] = [TotalPrice] WHERE [IsDeleted] = 0 AND [PurchaseTotalPrice] IS NULL AND [TotalPrice] IS NOT NULL

                  UPDATE [Stock].[ItemActionQuantity] SET [PurchaseTotalPrice] = [TotalPrice] WHERE [IsDeleted] = 0 AND [PurchaseTotalPrice] IS NULL AND [TotalPrice] IS NOT NULL

                  UPDATE [Stock].[DailyUseItemAction] SET [PurchaseTotalPrice] = [TotalPrice] WHERE [PurchaseTotalPrice] IS NULL AND [TotalPrice] IS NOT NULL
            ");
        }

        public override void Down()
        {
            AlterColumn("Stock.ItemActionQuantity", "TotalPrice", c => c.Decimal(precision: 18, scale: 2));
            AlterColumn("Stock.DailyUseItemAction", "TotalPrice", c => c.Decimal(precision: 18, scale: 2));
            AlterColumn("Stock.ItemAction", "TotalPrice", c => c.Decimal(precision: 18, scale: 2));
            DropColumn("Stock.VendorSettings", "CurrencyPosition");
            DropColumn("Stock.VendorSettings", "CurrencyRationTo");
            DropColumn("Stock.VendorSettings", "CurrencyRationFrom");
            DropColumn("Stock.VendorSettings", "Currency");
            DropColumn("Stock.ItemActionQuantity", "PurchaseTotalPrice");
            DropColumn("Stock.DailyUseItemAction", "PurchaseTotalPrice");
            DropColumn("Stock.ItemAction", "PurchaseTotalPrice");
        }
    }
}
