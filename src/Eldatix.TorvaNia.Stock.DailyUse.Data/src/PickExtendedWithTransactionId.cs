/*
 * Adds a nullable AsSinglePick flag and a TransactionId of up to 50 characters to Stock.Pick, and
 * makes transaction picks unique through a filtered index.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PickExtendedWithTransactionId : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Pick", "AsSinglePick", c => c.Boolean());
            AddColumn("Stock.Pick", "TransactionId", c => c.String(maxLength: 50));
            // At most one live row may share TransactionId, CustomerId, ItemId and
            // StockLocationId. Deleted rows, rows without a TransactionId, and rows with
            // AsSinglePick 1 or NULL fall outside the filter.
            Sql(@"
                    CREATE UNIQUE NONCLUSTERED INDEX [UQ_Pick_Transaction] ON [Stock].[Pick]
                    (
                        [TransactionId] ASC,
	                    [CustomerId] ASC,
	                    [ItemId] ASC,
	                    [StockLocationId] ASC
                    )
                    WHERE 
                    (
                        [IsDeleted] = 0 
                            AND 
                        [TransactionId] IS NOT NULL 
                            AND 
                        [AsSinglePick] = 0
                    )");
        }
        
        public override void Down()
        {
            // The index goes first because it depends on both columns.
            Sql(@"DROP INDEX [UQ_Pick_Transaction] ON [Stock].[Pick]");
            DropColumn("Stock.Pick", "TransactionId");
            DropColumn("Stock.Pick", "AsSinglePick");
        }
    }
}
