/*
 * Links Stock.ItemTranslation.TranslationEntryInternalId to Stock.TranslationEntry.InternalId
 * through an index and a foreign key.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class ItemTranslationForeignKeyToTranslationEntry : DbMigration
    {
        public override void Up()
        {
            CreateIndex("Stock.ItemTranslation", "TranslationEntryInternalId");
            // With cascade delete, deleting a TranslationEntry row also deletes every
            // ItemTranslation row that refers to it.
            AddForeignKey("Stock.ItemTranslation", "TranslationEntryInternalId", "Stock.TranslationEntry", "InternalId", cascadeDelete: true);
        }
        
        public override void Down()
        {
            // Removes the key before its index, which is the reverse of the order used in Up.
            DropForeignKey("Stock.ItemTranslation", "TranslationEntryInternalId", "Stock.TranslationEntry");
            DropIndex("Stock.ItemTranslation", new[] { "TranslationEntryInternalId" });
        }
    }
}
