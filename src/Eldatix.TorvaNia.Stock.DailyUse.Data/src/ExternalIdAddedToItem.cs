/*
 * Migration that adds a required ExternalId to Stock.Item, seeds it from each row's Id and makes
 * it unique per customer; Down drops the index and then the column.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    public sealed partial class ExternalIdAddedToItem : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Item", "ExternalId", c => c.String(nullable: false, maxLength: 100));
            // Existing rows take their own Id instead of one shared value before the unique
            // (CustomerId, ExternalId) index is built on the next line.
            Sql("UPDATE Stock.Item SET ExternalId = Id");
            this.CreateEntityUniqueIndex("UQ_Item_ExternalId", "Stock", "Item", new[] {"CustomerId", "ExternalId"}, true);
        }
        
        public override void Down()
        {
            DropIndex("Stock.Item", "UQ_Item_ExternalId");
            DropColumn("Stock.Item", "ExternalId");
        }
    }
}
