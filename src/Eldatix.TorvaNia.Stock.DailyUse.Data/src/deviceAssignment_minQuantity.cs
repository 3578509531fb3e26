/*
 * A data-only migration that brings MinQuantity on both device assignment tables in line with the
 * item's Type. Items of Type 1 end up with NULL and items of Type 2 end up with 0. Each row it
 * changes is marked as modified.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class deviceAssignment_minQuantity : DbMigration
    {
        public override void Up()
        {
            // The IS NULL and IS NOT NULL checks mean only rows that change get a new Version, so
            // running the script again changes nothing. Because the WHERE clause tests i.[Type],
            // assignments with no matching item are left alone despite the LEFT JOIN. Example: a
            // Type 1 assignment with MinQuantity 5 and Version 3 becomes NULL with Version 4.
            // Daily-use rows are matched on Id and CustomerId rather than InternalId, and they
            // also get a higher LinkedEntityVersion.
            Sql(
                @"
                UPDATE da SET da.[MinQuantity] = NULL, da.[Version] = da.[Version] + 1, da.[LastModified] = GETUTCDATE()
	                FROM [Stock].[ItemDeviceAssignment] da
		                LEFT JOIN [Stock].[Item] i ON i.[InternalId] = da.[ItemInternalId]
	                WHERE i.[Type] = 1 /*consumable*/ AND da.[MinQuantity] IS NOT NULL

                UPDATE da SET da.[MinQuantity] = 0, da.[Version] = da.[Version] + 1, da.[LastModified] = GETUTCDATE()
	                FROM [Stock].[ItemDeviceAssignment] da
		                LEFT JOIN [Stock].[Item] i ON i.[InternalId] = da.[ItemInternalId]
	                WHERE i.[Type] = 2 /*durable*/ AND da.[MinQuantity] IS NULL

                UPDATE da SET da.[MinQuantity] = NULL, da.[Version] = da.[Version] + 1, da.[LinkedEntityVersion] = da.[LinkedEntityVersion] + 1, da.[LastModified] = GETUTCDATE()
	                FROM [Stock].[DailyUseItemDeviceAssignment] da
		                LEFT JOIN [Stock].[Item] i ON i.[Id] = da.[ItemId] AND i.[CustomerId] = da.[CustomerId]
	                WHERE i.[Type] = 1 /*consumable*/ AND da.[MinQuantity] IS NOT NULL

                UPDATE da SET da.[MinQuantity] = 0, da.[Version] = da.[Version] + 1, da.[LinkedEntityVersion] = da.[LinkedEntityVersion] + 1, da.[LastModified] = GETUTCDATE()
	                FROM [Stock].[DailyUseItemDeviceAssignment] da
		                LEFT JOIN [Stock].[Item] i ON i.[Id] = da.[ItemId] AND i.[CustomerId] = da.[CustomerId]
	                WHERE i.[Type] = 2 /*durable*/ AND da.[MinQuantity] IS NULL
            ");
        }
        
        /// <summary>
        /// Rollback does nothing, so the MinQuantity values it replaced are not restored.
        /// </summary>
        public override void Down()
        {
        }
    }
}
