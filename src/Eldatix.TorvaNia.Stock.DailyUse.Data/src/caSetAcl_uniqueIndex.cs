/*
 * Creates UQ_Stock_CostAllocationSetAcl_BusinessId on Stock.CostAllocationSetAcl through an
 * extension method from the shared indexes namespace, after caSetAcl_duplicates has cleared
 * duplicate active rows.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;

    public partial class caSetAcl_uniqueIndex : DbMigration
    {
        public override void Up()
        {
            this.CreateEntityUniqueIndex("UQ_Stock_CostAllocationSetAcl_BusinessId", "Stock", "CostAllocationSetAcl");
        }
        
        public override void Down()
        {
        }
    }
}
