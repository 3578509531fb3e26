/*
 * Widens the non-Unicode Reference column of Stock.ItemActionList from 50 to 400 characters, and
 * narrows it back to 50 on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class LengthOfPurchaseOrderReferenceChanged : DbMigration
    {
        public override void Up()
        {
            AlterColumn("Stock.ItemActionList", "Reference", c => c.String(unicode: false, maxLength: 400));
        }
        
        public override void Down()
        {
            // Narrowing back only fits data where every stored Reference is 50 characters or
            // fewer.
            AlterColumn("Stock.ItemActionList", "Reference", c => c.String(unicode: false, maxLength: 50));
        }
    }
}
