namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    public partial class ItemDeviceAssignment_UniqueIndex : DbMigration
    {
        public override void Up()
        {
            // Soft-deletes every live row except the latest by LastModified in each customer, item
            // and device group that has more than one live row. Where rows share the group's latest
            // LastModified, only the one with the highest InternalId is kept.
            Sql(@"DECLARE @duplicates TABLE(counts INT, itemInternalId INT, deviceInternalId INT, customerId INT)

                INSERT INTO @duplicates
                SELECT COUNT(a.[ItemInternalId]) AS itemsCount, a.[ItemInternalId], a.[DeviceInternalId], a.[CustomerId] FROM [Stock].[ItemDeviceAssignment] a
                    WHERE a.[IsDeleted] = 0
                    GROUP BY a.[DeviceInternalId], a.[ItemInternalId], a.[CustomerId]
                    HAVING COUNT(a.[ItemInternalId]) > 1

                ; WITH ordered_assignment AS(
                     SELECT a.[InternalId], a.[ItemInternalId], a.[DeviceInternalId], a.[CustomerId], a.[LastModified]
                     FROM [Stock].[ItemDeviceAssignment] a
                         JOIN @duplicates d ON d.[itemInternalId] = a.[ItemInternalId] AND d.[deviceInternalId] = a.[DeviceInternalId] AND d.[customerId] = a.[CustomerId]
                     WHERE a.[IsDeleted] = 0
                 )

                UPDATE [Stock].[ItemDeviceAssignment] SET [IsDeleted] = 1
	                WHERE [InternalId] IN (
		                SELECT [InternalId] FROM ordered_assignment a
		                WHERE a.[InternalId] NOT IN (SELECT TOP 1 [InternalId] FROM ordered_assignment 
                                                       WHERE [ItemInternalId] = a.[ItemInternalId] AND [DeviceInternalId] = a.[DeviceInternalId] AND [CustomerId] = a.[CustomerId]
                                                       ORDER BY [LastModified] DESC, [InternalId] DESC)
    	    )");
            
            // Runs after the cleanup above, so each customer, item and device combination has at
            // most one live row.
            this.CreateEntityUniqueIndex("UQ_DeviceAssignmentItemDevice", "Stock", "ItemDeviceAssignment", new string[3] {
                "CustomerId",
                "ItemInternalId",
                "DeviceInternalId",
                });
        }
        
        public override void Down()
        {
        }
    }
}
