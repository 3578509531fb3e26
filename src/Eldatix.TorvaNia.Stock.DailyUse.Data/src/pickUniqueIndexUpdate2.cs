using System.CodeDom.Compiler;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class pickUniqueIndexUpdate2 : DbMigration
    {
        public override void Up()
        {
            DropIndex("Stock.Pick", "UQ_Pick_Transaction");

            Sql(@"
                    CREATE UNIQUE NONCLUSTERED INDEX [UQ_Pick_Transaction] ON [Stock].[Pick]
                    (
                        [TransactionId] ASC,
	                    [CustomerId] ASC,
	                    [ItemId] ASC,
                        [SerialNumber] ASC,
	                    [StockLocationId] ASC,
                        [ItemState] ASC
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
        }
    }
}
