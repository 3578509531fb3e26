namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class stockLocationStatus : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.StockLocation", "Status", c => c.Int(nullable: false, defaultValue: 0));
            AddColumn("Stock.DailyUseStockLocation", "Status", c => c.Int(nullable: false, defaultValue: 0));

            var disabled = (int)Eldatix.TorvaNia.Stock.Lookups.StockLocationStatus.Disabled;
            var enabled = (int)Eldatix.TorvaNia.Stock.Lookups.StockLocationStatus.Enabled;

            Sql($"UPDATE [Stock].[StockLocation] SET [Status] = {disabled} WHERE [IsDisabled] = 1");
            Sql($"UPDATE [Stock].[StockLocation] SET [Status] = {enabled} WHERE [IsDisabled] = 0");
            Sql($"UPDATE [Stock].[DailyUseStockLocation] SET [Status] = {disabled} WHERE [IsDisabled] = 1");
            Sql($"UPDATE [Stock].[DailyUseStockLocation] SET [Status] = {enabled} WHERE [IsDisabled] = 0");

            DropColumn("Stock.StockLocation", "IsDisabled");
            DropColumn("Stock.DailyUseStockLocation", "IsDisabled");
        }
        
        public override void Down()
        {
        }
    }
}
