namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    using Eldatix.TorvaNia.Domain.Model.Lookups;
    using Eldatix.TorvaNia.Stock.Lookups;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class SerializedItemsManagement : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SerializedItemsManagement));
        
        string IMigrationMetadata.Id
        {
            get { return "202208261301254_SerializedItemsManagement"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateTable(
                "Stock.SerializedItemInstanceComment",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        Id = c.Int(nullable: false),
                        RetrievedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                        AuthorUserId = c.String(nullable: false, maxLength: 100),
                        Text = c.String(nullable: false, maxLength: 4000),
                        AuthorGivenName = c.String(nullable: false, maxLength: 50),
                        AuthorSurname = c.String(nullable: false, maxLength: 50),
                        EntityInternalId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_SerializedItemInstanceComment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_SerializedItemInstanceComment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.SerializedItemInstance", t => t.EntityInternalId, cascadeDelete: true)
                .Index(t => t.EntityInternalId);
            
            CreateTable(
                "Stock.SerializedItemDocument",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        DocumentContainerName = c.String(nullable: false, maxLength: 100),
                        DocumentPath = c.String(nullable: false, maxLength: 400),
                        DocumentName = c.String(nullable: false, maxLength: 50),
                        Id = c.Int(nullable: false),
                        DocumentContentType = c.String(nullable: false, maxLength: 50),
                        SerializedItemInstanceInternalId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_SerializedItemDocument_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_SerializedItemDocument_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.SerializedItemInstance", t => t.SerializedItemInstanceInternalId, cascadeDelete: true)
                .Index(t => t.SerializedItemInstanceInternalId);
            
            CreateTable(
                "Stock.DailyUseSerializedItemInstanceComment",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        RetrievedTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                        AuthorUserId = c.String(nullable: false, maxLength: 100),
                        Text = c.String(nullable: false, maxLength: 4000),
                        AuthorGivenName = c.String(nullable: false, maxLength: 50),
                        Id = c.Int(nullable: false),
                        AuthorSurname = c.String(nullable: false, maxLength: 50),
                        EntityId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CustomerId = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseSerializedItemInstanceComment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
            AddColumn("Stock.SerializedItemInstance", "TargetServiceDate", c => c.DateTimeOffset(precision: 7));
            AddColumn("Stock.DailyUseSerializedItemInstance", "TargetServiceDate", c => c.DateTimeOffset(precision: 7));
            AlterColumn("Stock.ServiceCalibration", "Type", c => c.Int());
            AlterColumn("Stock.DailyUseSerializedItemInstance", "SerialNumber", c => c.String(nullable: false, maxLength: 50));
            
            Sql(@"
                  UPDATE [Stock].[SerializedItemInstance] SET [TargetServiceDate] = sc.[DueDate]
                    FROM [Stock].[SerializedItemInstance] AS sii
                      INNER JOIN [Stock].[ServiceCalibration] AS sc ON sii.[ItemInternalId] = sc.[ItemInternalId]
                    WHERE sii.[IsDeleted] = 0 AND sc.[DueDate] IS NOT NULL
                  
                  UPDATE [Stock].[DailyUseSerializedItemInstance] SET [TargetServiceDate] = sc.[DueDate]
                    FROM [Stock].[DailyUseSerializedItemInstance] AS dusii
	                  INNER JOIN [Stock].[Item] AS i ON dusii.[ItemId] = i.[Id] AND dusii.[CustomerId] = i.[CustomerId]
	                  INNER JOIN [Stock].[ServiceCalibration] AS sc ON i.[InternalId] = sc.[ItemInternalId]
                    WHERE dusii.[IsDeleted] = 0 AND i.[IsDeleted] = 0 AND sc.[DueDate] IS NOT NULL
            ");

            Sql($@"
                UPDATE [Stock].[SerializedItemInstance] SET [InstanceStatus] = {(int) SerializedInstanceStatus.Recalled} WHERE [IsDeleted] = 0 AND [IsPickedForService] = 1

                UPDATE [Stock].[DailyUseSerializedItemInstance] SET [InstanceStatus] = {(int) SerializedInstanceStatus.Recalled} WHERE [IsDeleted] = 0 AND [IsPickedForService] = 1
            ");

            Sql($@"
                UPDATE [Stock].[ServiceCalibration] SET [Type] = NULL, [LastModified] = GETUTCDATE(), [Version] = [Version] + 1 WHERE [IsDeleted] = 0 AND [Type] = {(int) ServiceType.Periodic}
            ");
        }
        
        public override void Down()
        {
            DropForeignKey("Stock.SerializedItemDocument", "SerializedItemInstanceInternalId", "Stock.SerializedItemInstance");
            DropForeignKey("Stock.SerializedItemInstanceComment", "EntityInternalId", "Stock.SerializedItemInstance");
            DropIndex("Stock.SerializedItemDocument", new[] { "SerializedItemInstanceInternalId" });
            DropIndex("Stock.SerializedItemInstanceComment", new[] { "EntityInternalId" });
            AlterColumn("Stock.DailyUseSerializedItemInstance", "SerialNumber", c => c.String(nullable: false));
            Sql($@"
                UPDATE [Stock].[ServiceCalibration] SET [Type] = {(int) ServiceType.Periodic}, [LastModified] = GETUTCDATE(), [Version] = [Version] + 1 WHERE [Type] IS NULL
            ");
            AlterColumn("Stock.ServiceCalibration", "Type", c => c.Int(nullable: false));
            DropColumn("Stock.DailyUseSerializedItemInstance", "TargetServiceDate");
            DropColumn("Stock.SerializedItemInstance", "TargetServiceDate");
            DropTable("Stock.DailyUseSerializedItemInstanceComment",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseSerializedItemInstanceComment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.SerializedItemDocument",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_SerializedItemDocument_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_SerializedItemDocument_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.SerializedItemInstanceComment",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_SerializedItemInstanceComment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_SerializedItemInstanceComment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
