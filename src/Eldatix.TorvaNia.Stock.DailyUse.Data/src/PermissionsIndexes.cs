/*
 * Deletes duplicate rows from the entity permission and shop floor privileges tables, then creates
 * a unique business-id index on each. The deletes must run before the index calls, because a
 * unique index can't be built over duplicate rows. Down does nothing, so deleted rows stay
 * deleted.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    public sealed partial class PermissionsIndexes : DbMigration
    {
        public override void Up()
        {
            // Removes duplicates so the unique indexes below can be built. Rows that belong
            // to a duplicated (id, customerid) group are deleted unless they hold that group's
            // lowest InternalId.
            this.Sql("delete \r\n                from Stock.entitypermission\r\n                where internalid in (\r\n\t                select internalid\r\n\t                from Stock.entitypermission t1\r\n\t                join (\r\n\t\t                select min(internalid) as m, id, customerid\r\n\t\t                from Stock.entitypermission\r\n\t\t                group by id, customerid\r\n\t\t                having count(*) > 1\r\n\t                ) t2\r\n\t                on t1.InternalId <> t2.m and t1.id = t2.id and t1.customerid = t2.customerid)");

            // Uses the same dedup as the entity permission delete, applied to shop floor
            // privileges. For example, rows with InternalId 4, 7 and 9 that share id A and
            // customerid 1 give m = 4, so 7 and 9 are deleted. A pair that appears only once never
            // enters t2 and is kept.
            this.Sql("delete \r\n                from Stock.shopfloorprivileges\r\n                where internalid in (\r\n\t                select internalid\r\n\t                from Stock.shopfloorprivileges t1\r\n\t                join (\r\n\t\t                select min(internalid) as m, id, customerid\r\n\t\t                from Stock.shopfloorprivileges\r\n\t\t                group by id, customerid\r\n\t\t                having count(*) > 1\r\n\t                ) t2\r\n\t                on t1.InternalId <> t2.m and t1.id = t2.id and t1.customerid = t2.customerid)");

            // Null is passed as the column list, so CreateEntityUniqueIndex chooses the columns.
            // The trailing true is the isUnique flag, which the pick-list migration passes by
            // name.
            this.CreateEntityUniqueIndex(
                "UQ_Stock_ShopFloorPrivileges_BusinessId",
                "Stock",
                "ShopFloorPrivileges",
                null,
                true);

            this.CreateEntityUniqueIndex(
                "UQ_Stock_EntityPermission_BusinessId",
                "Stock",
                "EntityPermission",
                null,
                true);
        }
        
        public override void Down()
        {
        }
    }
}
