using System.CodeDom.Compiler;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class StorageDevice_TrayGridSize : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.StorageDevice", "TrayGridSize", c => c.Int(nullable: true));
            Sql("UPDATE [Stock].[StorageDevice] SET [TrayGridSize] = 50 WHERE [Manufacturer] IN ('GalritoCompact', 'ModulaLift', 'KardexShuttleXP', 'KardexMegamatRS')");
        }
        
        public override void Down()
        {
            DropColumn("Stock.StorageDevice", "TrayGridSize");
        }
    }
}
