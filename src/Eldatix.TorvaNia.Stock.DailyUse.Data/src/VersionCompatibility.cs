namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class VersionCompatibility : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.DeviceInformation", "LatestLastSynchronizedOn", c => c.DateTimeOffset(nullable: true, precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DeviceInformation", "LatestLastSynchronizedOn");
        }
    }
}
