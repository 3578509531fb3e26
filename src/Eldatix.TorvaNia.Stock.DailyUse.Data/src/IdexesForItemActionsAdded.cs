namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    public sealed partial class IdexesForItemActionsAdded : DbMigration
    {
        public override void Up()
        {
            Sql("DELETE FROM [Stock].[ItemAction] WHERE InternalId NOT IN (SELECT MIN(c.InternalId) FROM [Stock].[ItemAction] c GROUP BY c.Id, c.CustomerId)");

            Sql("DELETE FROM [Stock].[ItemActionList] WHERE InternalId NOT IN (SELECT MIN(c.InternalId) FROM [Stock].[ItemActionList] c GROUP BY c.Id, c.CustomerId)");

            this.CreateEntityUniqueIndex("UQ_ItemAction_BusinessId", "Stock", "ItemAction", null, true);
            this.CreateEntityUniqueIndex("UQ_ItemActionList_BusinessId", "Stock", "ItemActionList", null, true);
        }
        
        public override void Down()
        {
        }
    }
}
