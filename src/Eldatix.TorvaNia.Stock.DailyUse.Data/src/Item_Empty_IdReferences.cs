/*
 * A data-only migration that replaces empty-string references on items with NULL and leaves the
 * schema unchanged.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class Item_Empty_IdReferences : DbMigration
    {
        public override void Up()
        {
            // Only rows with IsDeleted = 0 are changed, so deleted items keep their '' values.
            Sql(
                @"
                  UPDATE [Stock].[Item] SET [CatalogId] = NULL WHERE [CatalogId] = '' AND [IsDeleted] = 0
                  UPDATE [Stock].[Item] SET [AlternativeItemId] = NULL WHERE [AlternativeItemId] = '' AND [IsDeleted] = 0
            ");
        }
        
        /// <summary>
        /// Rollback does nothing, so the NULLs stay and the rows that held '' cannot be found
        /// again.
        /// </summary>
        public override void Down()
        {
        }
    }
}
