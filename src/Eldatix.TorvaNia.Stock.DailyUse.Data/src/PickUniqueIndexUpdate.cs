namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class PickUniqueIndexUpdate : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PickUniqueIndexUpdate));

        string IMigrationMetadata.Id
        {
            get { return "201906061139001_PickUniqueIndexUpdate"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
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
        }
    }
}
