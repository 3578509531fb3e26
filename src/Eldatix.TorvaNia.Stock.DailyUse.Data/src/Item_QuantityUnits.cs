namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Domain.Model.Lookups;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Item_QuantityUnits : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Item", "PurchaseUnitRatio", c => c.Int(nullable: false));
            AddColumn("Stock.Item", "DispenseUnitRatio", c => c.Int(nullable: false));
            AddColumn("Stock.Item", "PurchaseUnit", c => c.Int(nullable: false));
            AddColumn("Stock.Item", "DispenseUnit", c => c.Int(nullable: false, defaultValue: 1));
            AddColumn("Stock.ItemAction", "PurchaseUnitRatio", c => c.Int(nullable: false));
            AddColumn("Stock.ItemAction", "DispenseUnitRatio", c => c.Int(nullable: false));
            AddColumn("Stock.ItemAction", "PurchaseUnit", c => c.Int(nullable: false));
            AddColumn("Stock.ItemAction", "DispenseUnit", c => c.Int(nullable: false));
            AddColumn("Stock.DailyUseItemAction", "PurchaseUnitRatio", c => c.Int(nullable: false));
            AddColumn("Stock.DailyUseItemAction", "DispenseUnitRatio", c => c.Int(nullable: false));
            AddColumn("Stock.DailyUseItemAction", "PurchaseUnit", c => c.Int(nullable: false));
            AddColumn("Stock.DailyUseItemAction", "DispenseUnit", c => c.Int(nullable: false));
            Sql($"UPDATE [Stock].[Item] SET [PurchaseUnit] = {(int)UnitOfMeasure.Qty}, [PurchaseUnitRatio] = 1, [DispenseUnitRatio] = 1 WHERE [IsAssembly] = 0");
            Sql($@"UPDATE [Stock].[DailyUseItemAction] 
                    SET [PurchaseUnitRatio] = 1, [PurchaseUnit] = {(int)UnitOfMeasure.Qty}, [DispenseUnitRatio] = 1, [DispenseUnit] = {(int)UnitOfMeasure.Qty}
                  FROM [Stock].[DailyUseItemAction] ia
                  JOIN [Stock].[DailyUseItemActionList] ial ON ial.[Id] = ia.[ItemActionListId] AND ial.[CustomerId] = ia.[CustomerId]");
            Sql($@"UPDATE [Stock].[ItemAction] 
                    SET [PurchaseUnitRatio] = 1, [PurchaseUnit] = {(int)UnitOfMeasure.Qty}, [DispenseUnitRatio] = 1, [DispenseUnit] = {(int)UnitOfMeasure.Qty}
                  FROM [Stock].[ItemAction] ia
                  JOIN [Stock].[ItemActionList] ial ON ial.[InternalId] = ia.[ItemActionListInternalId]");
        }
        
        public override void Down()
        {
            DropColumn("Stock.DailyUseItemAction", "DispenseUnit");
            DropColumn("Stock.DailyUseItemAction", "PurchaseUnit");
            DropColumn("Stock.DailyUseItemAction", "DispenseUnitRatio");
            DropColumn("Stock.DailyUseItemAction", "PurchaseUnitRatio");
            DropColumn("Stock.ItemAction", "DispenseUnit");
            DropColumn("Stock.ItemAction", "PurchaseUnit");
            DropColumn("Stock.ItemAction", "DispenseUnitRatio");
            DropColumn("Stock.ItemAction", "PurchaseUnitRatio");
            DropColumn("Stock.Item", "DispenseUnit");
            DropColumn("Stock.Item", "PurchaseUnit");
            DropColumn("Stock.Item", "DispenseUnitRatio");
            DropColumn("Stock.Item", "PurchaseUnitRatio");
        }
    }
}
