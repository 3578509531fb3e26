/*
 * Entity Framework code-first migration that adds a required boolean SelectAllItemsInPickList
 * column to Stock.SettingsView and gives nine of its string columns fixed maximum lengths. Down
 * undoes each step in reverse order, so running Up then Down returns the table to its earlier
 * shape.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class OpenStoragePicking : DbMigration
    {
        public override void Up()
        {
            // Because the column is non-nullable, every existing row must end up holding a value
            // for it.
            AddColumn("Stock.SettingsView", "SelectAllItemsInPickList", c => c.Boolean(nullable: false));
            // Shrinking a limit can fail on rows that already hold longer text, for example a
            // 60-character Currency against the new limit of 50.
            AlterColumn("Stock.SettingsView", "Currency", c => c.String(maxLength: 50));
            AlterColumn("Stock.SettingsView", "CurrencyPosition", c => c.String(maxLength: 100));
            AlterColumn("Stock.SettingsView", "DateTimeFormat", c => c.String(maxLength: 100));
            AlterColumn("Stock.SettingsView", "DecimalSeparator", c => c.String(maxLength: 50));
            AlterColumn("Stock.SettingsView", "DigitGroupingSeparator", c => c.String(maxLength: 50));
            AlterColumn("Stock.SettingsView", "TimeZone", c => c.String(maxLength: 50));
            AlterColumn("Stock.SettingsView", "Language", c => c.String(maxLength: 50));
            AlterColumn("Stock.SettingsView", "ItemIdentification", c => c.String(maxLength: 100));
            AlterColumn("Stock.SettingsView", "InventoryReceiversInternal", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            // InventoryReceiversInternal goes back to having no length limit, while the other
            // eight columns go back to 4000.
            AlterColumn("Stock.SettingsView", "InventoryReceiversInternal", c => c.String());
            AlterColumn("Stock.SettingsView", "ItemIdentification", c => c.String(maxLength: 4000));
            AlterColumn("Stock.SettingsView", "Language", c => c.String(maxLength: 4000));
            AlterColumn("Stock.SettingsView", "TimeZone", c => c.String(maxLength: 4000));
            AlterColumn("Stock.SettingsView", "DigitGroupingSeparator", c => c.String(maxLength: 4000));
            AlterColumn("Stock.SettingsView", "DecimalSeparator", c => c.String(maxLength: 4000));
            AlterColumn("Stock.SettingsView", "DateTimeFormat", c => c.String(maxLength: 4000));
            AlterColumn("Stock.SettingsView", "CurrencyPosition", c => c.String(maxLength: 4000));
            AlterColumn("Stock.SettingsView", "Currency", c => c.String(maxLength: 4000));
            // The column is dropped last because Up added it first; any values stored in it are
            // lost.
            DropColumn("Stock.SettingsView", "SelectAllItemsInPickList");
        }
    }
}
