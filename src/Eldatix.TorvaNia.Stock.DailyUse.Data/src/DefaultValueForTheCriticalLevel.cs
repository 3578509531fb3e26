/*
 * Fills in a critical level of 100 for stock items that have none.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class DefaultValueForTheCriticalLevel : DbMigration
    {
        public override void Up()
        {
            Sql("UPDATE [Stock].[Item] SET [CriticalLevel] = 100 WHERE [CriticalLevel] IS NULL");
        }
        
        /// <summary>
        /// Empty: rolling back keeps the filled values.
        /// </summary>
        public override void Down()
        {
        }
    }
}
