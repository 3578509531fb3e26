namespace Eldatix.TorvaNia.Events.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class devicePickedItem_updateQuantity : DbMigration
    {
        public override void Up()
        {
            Sql(
                @"  DECLARE @picks TABLE (itemID NVARCHAR(50), deviceID NVARCHAR(50), customerID int, quantity INT)
                    DECLARE @devicePicks TABLE (internalID INT, quantity INT)

                    INSERT INTO @picks
	                    SELECT p.[ItemId], p.[DeviceId], p.[CustomerId], SUM(p.[Quantity] - p.[ReturnedQuantity]) AS Qty
		                    FROM [Stock].[Pick] p
			                    JOIN [Stock].[SerializedItemInstance] sii ON sii.[ItemId] = p.[ItemId] AND sii.[SerialNumber] = p.[SerialNumber]
		                    WHERE p.[SerialNumber] IS NOT NULL AND sii.[InstanceStatus] < 3 AND p.[IsDeleted] = 0
		                    GROUP BY p.[CustomerId], p.[ItemId], p.[DeviceId]

                    INSERT INTO @devicePicks
	                    SELECT dpi.[InternalId], p.[quantity] 
	                    FROM [Events].[DevicePickedItem] dpi
		                    JOIN @picks p ON p.[itemID] = dpi.[ItemId] AND p.[deviceID] = dpi.[DeviceId] AND p.[customerID] = dpi.[CustomerId]
	                    WHERE dpi.[IsDeleted] = 0 AND dpi.[Quantity] > p.[quantity]

                    UPDATE [Events].[DevicePickedItem] SET [Quantity] = dp.[quantity]
	                    FROM [Events].[DevicePickedItem] dpi
	                    JOIN @devicePicks dp ON dp.[internalID] = dpi.[InternalId]");

        }
        
        public override void Down()
        {
        }
    }
}
