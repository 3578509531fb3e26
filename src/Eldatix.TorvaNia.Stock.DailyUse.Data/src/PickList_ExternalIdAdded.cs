/*
 * Adds a required ExternalId to pick lists, seeds it from Id, and makes it unique per customer;
 * Down drops the index first and then the column.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    public sealed partial class PickList_ExternalIdAdded : DbMigration
    {
        public override void Up()
        {
            this.AddColumn("Stock.PickList", "ExternalId", c => c.String(nullable: false, maxLength: 50));
            
            // Because this seed runs before the index is built, existing rows need distinct Ids
            // within each customer, or index creation fails.
            this.Sql(@"UPDATE [Stock].[PickList] SET [ExternalId] = [Id]");

            this.CreateEntityUniqueIndex(
                name: "UX_PickList_External_ID",
                schemaName: "Stock",
                tableName: "PickList",
                columnNames: new[] { "CustomerId", "ExternalId" },
                isUnique: true);
        }
        
        public override void Down()
        {
            this.DropIndex("Stock.PickList", "UX_PickList_External_ID");
            this.DropColumn("Stock.PickList", "ExternalId");
        }
    }
}
