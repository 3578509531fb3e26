/*
 * Entity Framework migration that creates five nonclustered indexes on Stock tables through raw
 * SQL. Each index keys on CustomerId, in most cases together with IsDeleted and an item reference
 * or type. Each one INCLUDEs further columns, so queries that read only the key and included
 * columns can be answered from the index alone.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class IndexesFromAzureRecommendations : DbMigration
    {
        public override void Up()
        {
            // Running this statement again fails, because SQL Server rejects CREATE INDEX when
            // that index name already exists on the table.
            Sql(@"  CREATE NONCLUSTERED INDEX [IXR_StockLocation_180221] 
                    ON [Stock].[StockLocation] ([CustomerId]) 
                    INCLUDE ([CreatedBy], [CreatedOn], [DimensionX], [DimensionY], [DimensionZ], [HandlingRecycle], [HandlingService], [LastModified], [ModifiedBy], [Name], [StorageDeviceId], [StorageDeviceInternalId], [StorageModuleId], [StorageModuleInternalId], [Version], [X], [Y], [Z]);");

            Sql(@"  CREATE NONCLUSTERED INDEX [IXR_ItemAcl_180221]
                    ON [Stock].[ItemAcl] ([CustomerId], [IsDeleted], [ItemId]) 
                    INCLUDE ([CreatedBy], [CreatedOn], [Id], [InternalId], [InternalItemId], [LastModified], [ModifiedBy], [Name], [Permissions], [Type], [Version]);");

            Sql(@"  CREATE NONCLUSTERED INDEX [IXR_EntityPermission_180221] 
                    ON [Stock].[EntityPermission] ([CustomerId], [EntityType], [IsDeleted]) 
                    INCLUDE ([CreatedBy], [CreatedOn], [Id], [InternalId], [LastModified], [ModifiedBy], [Name], [Permissions], [Type], [Version]);");

            // Content is among the included columns, so its data is copied into the index as well.
            Sql(@"  CREATE NONCLUSTERED INDEX [IXR_ItemImage_180221] 
                    ON [Stock].[ItemImage] ([CustomerId], [IsDeleted], [ItemId]) 
                    INCLUDE ([Content], [CreatedBy], [CreatedOn], [Id], [InternalId], [LastModified], [MimeType], [ModifiedBy], [Version]);");

            Sql(@"  CREATE NONCLUSTERED INDEX [IXR_Event_180221] 
                    ON [Stock].[Event] ([CustomerId], [Type]) 
                    INCLUDE ([Data], [DeviceId], [Id], [InternalId]);");
        }
        
        /// <summary>
        /// Down is empty, so rolling back leaves all five indexes in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
