/*
 * Data migration that merges live service lists (ItemActionList rows with Type 3 and IsDeleted 0)
 * that share a DeviceId, VendorId and CustomerId into the list with the highest numeric Id suffix.
 * Up first moves the items of the other lists to that surviving list, then soft-deletes the other
 * lists. The order matters, because the second statement changes the IsDeleted values that the
 * first one filters on. Down is empty, so the merge is not undone.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class ManualMigration_InternalServiceListsConsolidation : DbMigration
    {
        public override void Up()
        {
            // The surviving list in each group is found by stripping the 'Stock.ServiceList'
            // prefix, taking MAX as an integer and rebuilding the Id. For example, ServiceList2
            // and ServiceList10 give ServiceList10, while a string MAX would give ServiceList2.
            // The two UNIONed subqueries together cover every group, so b holds only the lists
            // that do not survive, and c pairs each of them with its group's surviving list by
            // DeviceId, VendorId and CustomerId.
            Sql(@"
                -- service list items to be moved from service lists with not highest id to the the one with highest id
                UPDATE [Stock].[ItemAction]
                SET ItemActionListId = c.Id, ItemActionListInternalId = c.InternalId
                FROM [Stock].[ItemAction] a
                INNER JOIN (
	                SELECT * FROM [Stock].[ItemActionList]
	                WHERE IsDeleted = 0 AND [Type] = 3 AND Id NOT IN (
		                SELECT CONCAT('Stock.ServiceList', MAX(CONVERT(INT, REPLACE(Id, 'Stock.ServiceList', '')))) as Id
			            FROM [Stock].[ItemActionList]
			            WHERE IsDeleted = 0 AND [Type] = 3
			            GROUP BY DeviceId, VendorId, CustomerId
			            HAVING COUNT(*) > 1
		            UNION
		                SELECT CONCAT('Stock.ServiceList', MAX(CONVERT(INT, REPLACE(Id, 'Stock.ServiceList', '')))) as Id
			            FROM [Stock].[ItemActionList]
			            WHERE IsDeleted = 0 AND [Type] = 3
			            GROUP BY DeviceId, VendorId, CustomerId
			            HAVING COUNT(*) = 1
	                )
                ) b ON b.Id = a.ItemActionListId
                INNER JOIN (
	                SELECT InternalId, Id, DeviceId, VendorId, CustomerId FROM [Stock].[ItemActionList]
	                WHERE IsDeleted = 0 AND [Type] = 3 AND Id IN (
		                SELECT CONCAT('Stock.ServiceList', MAX(CONVERT(INT, REPLACE(Id, 'Stock.ServiceList', '')))) as Id
		                FROM [Stock].[ItemActionList]
		                WHERE IsDeleted = 0 AND [Type] = 3
		                GROUP BY DeviceId, VendorId, CustomerId
		                HAVING COUNT(*) > 1
	                )
                ) c ON c.DeviceId = b.DeviceId AND c.VendorId = b.VendorId AND c.CustomerId = b.CustomerId");

            // Marks as deleted each live Type 3 list that is not its group's surviving list, which
            // is the same set that b used above.
            Sql(@"
                -- the set of service lists to be deleted (not with highest id)
                UPDATE [Stock].[ItemActionList]
                SET IsDeleted = 1
                FROM [Stock].[ItemActionList]
                WHERE IsDeleted = 0 AND [Type] = 3 AND Id NOT IN (
	                SELECT CONCAT('Stock.ServiceList', MAX(CONVERT(INT, REPLACE(Id, 'Stock.ServiceList', '')))) as Id
		            FROM [Stock].[ItemActionList]
		            WHERE IsDeleted = 0 AND [Type] = 3
		            GROUP BY DeviceId, VendorId, CustomerId
		            HAVING COUNT(*) > 1
	                UNION
	                SELECT CONCAT('Stock.ServiceList', MAX(CONVERT(INT, REPLACE(Id, 'Stock.ServiceList', '')))) as Id
		            FROM [Stock].[ItemActionList]
		            WHERE IsDeleted = 0 AND [Type] = 3
		            GROUP BY DeviceId, VendorId, CustomerId
		            HAVING COUNT(*) = 1)");
        }
        
        public override void Down()
        {
        }
    }
}
