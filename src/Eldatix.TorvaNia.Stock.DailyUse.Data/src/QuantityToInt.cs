namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class QuantityToInt : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(QuantityToInt));

        string IMigrationMetadata.Id
        {
            get { return "202106061733592_QuantityToInt"; }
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
            Sql(@"IF EXISTS (SELECT * FROM sys.indexes  WHERE [name]='IXR_ItemAction' AND object_id = OBJECT_ID('[Stock].[ItemAction]'))
                    DROP INDEX [IXR_ItemAction] ON [Stock].[ItemAction]");
            
            AlterColumn("Stock.ItemDeviceAssignment", "MinQuantity", c => c.Int());
            AlterColumn("Stock.ItemDeviceAssignment", "MaxQuantity", c => c.Int(nullable: false));
            AlterColumn("Stock.ItemDeviceAssignment", "OrderPoint", c => c.Int(nullable: false));
            AlterColumn("Stock.ItemLocationAssignment", "Quantity", c => c.Int(nullable: false));
            AlterColumn("Stock.ItemLocationAssignment", "MaxQuantity", c => c.Int());
            AlterColumn("Stock.ItemAction", "TotalQuantity", c => c.Int(nullable: false));
            AlterColumn("Stock.ItemAction", "AvailableQuantity", c => c.Int());
            AlterColumn("Stock.ItemAction", "ReceivedQuantity", c => c.Int());
            AlterColumn("Stock.ItemAction", "NotReceivedQuantity", c => c.Int());
            AlterColumn("Stock.ItemAction", "RestockedQuantity", c => c.Int());
            AlterColumn("Stock.DailyUseItemDeviceAssignment", "MinQuantity", c => c.Int());
            AlterColumn("Stock.DailyUseItemDeviceAssignment", "MaxQuantity", c => c.Int(nullable: false));
            AlterColumn("Stock.DailyUseItemDeviceAssignment", "OrderPoint", c => c.Int(nullable: false));
            AlterColumn("Stock.DailyUseItemLocationAssignment", "Quantity", c => c.Int(nullable: false));
            AlterColumn("Stock.DailyUseItemLocationAssignment", "MaxQuantity", c => c.Int());
            AlterColumn("Stock.DailyUseItemAction", "TotalQuantity", c => c.Int(nullable: false));
            AlterColumn("Stock.DailyUseItemAction", "AvailableQuantity", c => c.Int());
            AlterColumn("Stock.DailyUseItemAction", "ReceivedQuantity", c => c.Int());
            AlterColumn("Stock.DailyUseItemAction", "NotReceivedQuantity", c => c.Int());
            AlterColumn("Stock.DailyUseItemAction", "RestockedQuantity", c => c.Int());
            AlterColumn("Stock.ItemLocationQuantity", "Quantity", c => c.Int(nullable: false));
            AlterColumn("Stock.ItemActionQuantity", "TotalQuantity", c => c.Int());
            AlterColumn("Stock.ItemActionQuantity", "RestockedQuantity", c => c.Int());
            AlterColumn("Stock.ItemActionQuantity", "AvailableQuantity", c => c.Int());
            AlterColumn("Stock.ItemActionQuantity", "ReceivedQuantity", c => c.Int());
            AlterColumn("Stock.ItemActionQuantity", "NotReceivedQuantity", c => c.Int());
            AlterColumn("Stock.Inventory", "ExpectedQuantity", c => c.Int(nullable: false));
            AlterColumn("Stock.InventoryItemAssignment", "RealQuantity", c => c.Int());
        }
        
        public override void Down()
        {
            AlterColumn("Stock.InventoryItemAssignment", "RealQuantity", c => c.Short());
            AlterColumn("Stock.Inventory", "ExpectedQuantity", c => c.Short(nullable: false));
            AlterColumn("Stock.ItemActionQuantity", "NotReceivedQuantity", c => c.Short());
            AlterColumn("Stock.ItemActionQuantity", "ReceivedQuantity", c => c.Short());
            AlterColumn("Stock.ItemActionQuantity", "AvailableQuantity", c => c.Short());
            AlterColumn("Stock.ItemActionQuantity", "RestockedQuantity", c => c.Short());
            AlterColumn("Stock.ItemActionQuantity", "TotalQuantity", c => c.Short());
            AlterColumn("Stock.ItemLocationQuantity", "Quantity", c => c.Short(nullable: false));
            AlterColumn("Stock.DailyUseItemAction", "RestockedQuantity", c => c.Short());
            AlterColumn("Stock.DailyUseItemAction", "NotReceivedQuantity", c => c.Short());
            AlterColumn("Stock.DailyUseItemAction", "ReceivedQuantity", c => c.Short());
            AlterColumn("Stock.DailyUseItemAction", "AvailableQuantity", c => c.Short());
            AlterColumn("Stock.DailyUseItemAction", "TotalQuantity", c => c.Short(nullable: false));
            AlterColumn("Stock.DailyUseItemLocationAssignment", "MaxQuantity", c => c.Short());
            AlterColumn("Stock.DailyUseItemLocationAssignment", "Quantity", c => c.Short(nullable: false));
            AlterColumn("Stock.DailyUseItemDeviceAssignment", "OrderPoint", c => c.Short(nullable: false));
            AlterColumn("Stock.DailyUseItemDeviceAssignment", "MaxQuantity", c => c.Short(nullable: false));
            AlterColumn("Stock.DailyUseItemDeviceAssignment", "MinQuantity", c => c.Short());
            AlterColumn("Stock.ItemAction", "RestockedQuantity", c => c.Short());
            AlterColumn("Stock.ItemAction", "NotReceivedQuantity", c => c.Short());
            AlterColumn("Stock.ItemAction", "ReceivedQuantity", c => c.Short());
            AlterColumn("Stock.ItemAction", "AvailableQuantity", c => c.Short());
            AlterColumn("Stock.ItemAction", "TotalQuantity", c => c.Short(nullable: false));
            AlterColumn("Stock.ItemLocationAssignment", "MaxQuantity", c => c.Short());
            AlterColumn("Stock.ItemLocationAssignment", "Quantity", c => c.Short(nullable: false));
            AlterColumn("Stock.ItemDeviceAssignment", "OrderPoint", c => c.Short(nullable: false));
            AlterColumn("Stock.ItemDeviceAssignment", "MaxQuantity", c => c.Short(nullable: false));
            AlterColumn("Stock.ItemDeviceAssignment", "MinQuantity", c => c.Short());
        }
    }
}
