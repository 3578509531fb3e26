using System.CodeDom.Compiler;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class locationAssignment_RuleAny : DbMigration
    {
        public override void Up()
        {
            Sql($@"UPDATE sii SET sii.[InstanceStatus] = {(int)SerializedInstanceStatus.Stored}
                    FROM [Stock].[SerializedItemInstance] sii
                    JOIN [Stock].[ItemLocationAssignment] lass ON lass.[LocationInternalId] = sii.[StockLocationInternalId] AND lass.[ItemInternalId] = sii.[ItemInternalId]
	            WHERE lass.[Rule] = {(int)LocationAssignmentRule.Any} AND sii.[InstanceStatus] <> {(int)SerializedInstanceStatus.Stored}");

            Sql($@"UPDATE sii SET sii.[InstanceStatus] = {(int)SerializedInstanceStatus.Stored}
                    FROM [Stock].[DailyUseSerializedItemInstance] sii
                    JOIN [Stock].[DailyUseItemLocationAssignment] lass ON lass.[LocationId] = sii.[StockLocationId] AND lass.[ItemId] = sii.[ItemId] AND lass.[CustomerId] = sii.[CustomerId]
	            WHERE lass.[Rule] = {(int)LocationAssignmentRule.Any} AND sii.[InstanceStatus] <> {(int)SerializedInstanceStatus.Stored}");

            Sql($@"UPDATE la SET la.[Rule] = {(int)LocationAssignmentRule.Home}
                    FROM [Stock].[ItemLocationAssignment] la
                    JOIN [Stock].[Item] i ON i.[InternalId] = la.[ItemInternalId]
                WHERE i.[IsSerialized] = 1 AND la.[Rule] <> {(int)LocationAssignmentRule.Home}");

            Sql($@"UPDATE la SET la.[Rule] = {(int)LocationAssignmentRule.Home}
	                FROM [Stock].[DailyUseItemLocationAssignment] la
	                JOIN [Stock].[Item] i ON i.[Id] = la.[ItemId] AND i.[CustomerId] = la.[CustomerId]
                WHERE i.[IsSerialized] = 1 AND la.[Rule] <> {(int)LocationAssignmentRule.Home}");
        }
        
        public override void Down()
        {
        }
    }
}
