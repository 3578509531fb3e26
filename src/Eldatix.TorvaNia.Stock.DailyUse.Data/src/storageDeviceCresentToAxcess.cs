namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class storageDeviceCresentToAxcess : DbMigration
    {
        public override void Up()
        {
            Sql($"UPDATE [Stock].[StorageDevice] SET [Manufacturer] = 'Axcess' WHERE [Manufacturer] = 'Cresent'");
        }

        public override void Down()
        {
        }
    }
}
