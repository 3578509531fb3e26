/*
 * Extends Stock.SettingsView with three item identification field columns, a show-label flag for
 * each, and a flag for showing custom fields on item detail, then seeds the field columns on every
 * existing row. Up must add the columns before its Sql runs, because the update writes to them,
 * and Down drops them again in reverse order.
 */
using System;
using System.Data.Entity.Migrations;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{

    public partial class DailyUseItemNotification : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "DailyUseItemIdentificationField1", c => c.String(maxLength: 100));
            // The ShowLabel flags are non-null, so existing rows receive false, while
            // ShowCustomFieldsOnItemDetail below starts as true.
            AddColumn("Stock.SettingsView", "DailyUseItemIdentificationField1ShowLabel", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "DailyUseItemIdentificationField2", c => c.String(maxLength: 100));
            AddColumn("Stock.SettingsView", "DailyUseItemIdentificationField2ShowLabel", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "DailyUseItemIdentificationField3", c => c.String(maxLength: 100));
            AddColumn("Stock.SettingsView", "DailyUseItemIdentificationField3ShowLabel", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.SettingsView", "ShowCustomFieldsOnItemDetail", c => c.Boolean(nullable: false, defaultValue: true));

            // The update has no WHERE clause, so every row is rewritten. Field1 takes the EANNo
            // value when the row's ItemIdentification equals the string form of
            // ItemIdentification.BarCode and the UPCNO value otherwise; Field2 and Field3 get the
            // same IMA_DEF and BarCode values on all rows.
            Sql(string.Format(@"  update Stock.SettingsView set 
	                    DailyUseItemIdentificationField1 = IIF(ItemIdentification = '{0}', '{1}', '{2}'),
	                    DailyUseItemIdentificationField2 = '{3}',
                        DailyUseItemIdentificationField3 = '{4}'",
                    ItemIdentification.BarCode.ToString(),
                    DailyUseItemIdentification.EANNo,
                    DailyUseItemIdentification.UPCNO,
                    DailyUseItemIdentification.IMA_DEF.ToString(),
                    DailyUseItemIdentification.BarCode.ToString()
                                ));
        }

        public override void Down()
        {
            DropColumn("Stock.SettingsView", "ShowCustomFieldsOnItemDetail");
            DropColumn("Stock.SettingsView", "DailyUseItemIdentificationField3ShowLabel");
            DropColumn("Stock.SettingsView", "DailyUseItemIdentificationField3");
            DropColumn("Stock.SettingsView", "DailyUseItemIdentificationField2ShowLabel");
            DropColumn("Stock.SettingsView", "DailyUseItemIdentificationField2");
            DropColumn("Stock.SettingsView", "DailyUseItemIdentificationField1ShowLabel");
            DropColumn("Stock.SettingsView", "DailyUseItemIdentificationField1");
        }
    }
}
