/*
 * Data-only migration that rewrites the Capabilities value of storage devices, chosen by
 * Manufacturer, from one exact number to another.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class storageDevice_capabilityUpdate : DbMigration
    {
        public override void Up()
        {
            // Each UPDATE matches only rows still holding the exact old Capabilities value, so
            // rows with any other value are untouched, and a second run changes nothing more.
            Sql(@"
                UPDATE [Stock].[StorageDevice] SET [Capabilities] = 288325810 WHERE [Manufacturer] = 'NorteTor' AND [Capabilities] = 422543538

                UPDATE [Stock].[StorageDevice] SET [Capabilities] = 291995826 WHERE [Manufacturer] = 'LantarioTB300' AND [Capabilities] = 426213554

                UPDATE [Stock].[StorageDevice] SET [Capabilities] = 6712426630 WHERE [Manufacturer] IN ('Mph', 'Lantario', 'NORBETRA-L-01', 'NORBETRA-L-03') AND [Capabilities] = 6846644358

            ");
        }
        
        /// <summary>
        /// Empty, so stepping back past this migration leaves the rewritten Capabilities values as
        /// they are.
        /// </summary>
        public override void Down()
        {
        }
    }
}
