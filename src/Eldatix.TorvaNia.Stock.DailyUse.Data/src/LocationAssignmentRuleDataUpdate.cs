namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class LocationAssignmentRuleDataUpdate : DbMigration
    {
        public override void Up()
        {
			Sql("update [Stock].[ItemLocationAssignment] set [Rule] = 30 where [Rule] = 100;");
			Sql("update [Stock].[ItemLocationAssignment] set [Rule] = 10 where [Rule] = 40;");
        }
        
        public override void Down()
        {
        }
    }
}
