/*
 * Migration whose Up removes every row from Stock.CodeEntity and Stock.DailyUseCodeEntity; Down is
 * empty, so reverting leaves both tables empty.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class DeleteCodeEntity : DbMigration
    {
        public override void Up()
        {
            Sql("DELETE FROM [Stock].[CodeEntity]");
            Sql("DELETE FROM [Stock].[DailyUseCodeEntity]");
        }
        
        public override void Down()
        {
        }
    }
}
