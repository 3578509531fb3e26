namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class storageDevice_ASK200Extensions : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.StorageDevice", "BoxNumber", c => c.Int());
            AddColumn("Stock.StorageDevice", "CabinetType", c => c.Int());
            Sql($"UPDATE Stock.StorageDevice SET BoxNumber = 1, CabinetType = {(int) Eldatix.TorvaNia.Stock.Lookups.CabinetType.Type2} " +
                "WHERE Manufacturer = 'NorteTor'");
        }
        
        public override void Down()
        {
            DropColumn("Stock.StorageDevice", "CabinetType");
            DropColumn("Stock.StorageDevice", "BoxNumber");
        }
    }
}
