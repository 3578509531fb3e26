/*
 * Clears the central stock reference on live stocks that have no CentralId, except stocks of Type
 * 1; Down changes nothing.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class FixInvalidStockReference : DbMigration
    {
        public override void Up()
        {
            // Soft-deleted stocks (IsDeleted = 1) keep their reference.
            this.Sql(@"UPDATE [Stock].[Stock] SET [CentralStockInternalId] = NULL 
	                  WHERE [CentralId] IS NULL 
                        AND [CentralStockInternalId] IS NOT NULL 
                        AND [Type] <> 1 
                        AND [IsDeleted] = 0");
        }
        
        public override void Down()
        {
        }
    }
}
