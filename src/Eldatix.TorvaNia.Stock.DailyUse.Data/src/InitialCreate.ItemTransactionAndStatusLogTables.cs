/*
 * Defines the first Entity Framework schema migration for the DailyUse schema. Up creates three
 * tables for items, transactions and status logs, and Down removes them again. Each table carries
 * the same audit columns: CustomerId, Version, IsDeleted, Timestamp, and the created and modified
 * user and date pairs. No foreign keys are declared, so the integer ItemId columns in Transactions
 * and StatusLogs are values the database does not check against Items.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        /// <summary>
        /// Runs when the migration is applied. No table references another, so no constraint
        /// depends on the order in which they are created.
        /// </summary>
        public override void Up()
        {
            // Id has no identity setting, so the application must supply every key on insert. The
            // unique index on the ItemId string, up to 100 characters, makes the database reject
            // any insert or update that would create a second row with the same value.
            CreateTable(
                "DailyUse.Items",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        ItemId = c.String(nullable: false, maxLength: 100),
                        Description = c.String(maxLength: 1000),
                        UnitOfMeasure = c.String(nullable: false, maxLength: 12),
                        StockQuantity = c.Int(nullable: false),
                        Material = c.String(maxLength: 10),
                        Plant = c.String(maxLength: 10),
                        StockLocation = c.String(maxLength: 10),
                        StorageLocation = c.String(maxLength: 10),
                        MinimumQuantity = c.Int(),
                        MaximumQuantity = c.Int(),
                        LeadTime = c.Int(),
                        IsActive = c.Boolean(nullable: false),
                        Status = c.String(nullable: false, maxLength: 50),
                        PackageSize = c.Int(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        Version = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Timestamp = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ItemId, unique: true);
            
            // Remarks is required but has no maxLength, so on SQL Server it maps to nvarchar(max);
            // an empty string still meets the not-null rule. Quantity and StockQuantity are
            // required ints with no check on sign or range.
            CreateTable(
                "DailyUse.Transactions",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        TransactionType = c.String(nullable: false, maxLength: 50),
                        ItemId = c.Int(nullable: false),
                        UserId = c.String(nullable: false, maxLength: 50),
                        Quantity = c.Int(nullable: false),
                        StockQuantity = c.Int(nullable: false),
                        Remarks = c.String(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        Version = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Timestamp = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            // Unlike Items, most quantity and planning columns here are nullable, so a row may
            // leave them empty; ReservedQuantity and Duration are the required exceptions.
            // ExpirationDate is a DateTime with no offset, while the audit dates keep their offset
            // at precision 7.
            CreateTable(
                "DailyUse.StatusLogs",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        ItemId = c.Int(nullable: false),
                        Status = c.String(maxLength: 50),
                        StockQuantity = c.Int(),
                        AllocatedQuantity = c.Int(),
                        NetQuantity = c.Int(),
                        ExpirationDate = c.DateTime(),
                        LeadTime = c.Int(),
                        SafetyStock = c.Int(),
                        ReservedQuantity = c.Int(nullable: false),
                        MinimumQuantity = c.Int(),
                        MaximumQuantity = c.Int(),
                        ReorderPoint = c.Int(),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        Version = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Timestamp = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Duration = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        /// <summary>
        /// Reverts Up by removing the index and then the three tables, which deletes every row they
        /// hold.
        /// </summary>
        public override void Down()
        {
            // Removes the unique index created in Up before its table is dropped, mirroring the
            // creation steps in reverse.
            DropIndex("DailyUse.Items", new[] { "ItemId" });
            DropTable("DailyUse.StatusLogs");
            DropTable("DailyUse.Transactions");
            // Items is dropped last, the reverse of the order in which Up creates the tables.
            DropTable("DailyUse.Items");
        }
    }
}
