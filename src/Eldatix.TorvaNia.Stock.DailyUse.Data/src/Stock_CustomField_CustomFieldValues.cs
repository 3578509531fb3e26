namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public sealed class Stock_CustomField_CustomFieldValues : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Stock_CustomField_CustomFieldValues));
        
        string IMigrationMetadata.Id
        {
            get { return "202506260342442_Stock_CustomField_CustomFieldValues"; }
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
                "Stock.CustomField",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 100),
                        CreatedInternalBy = c.Int(nullable: false),
                        UpdatedInternalBy = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Name = c.String(nullable: false, maxLength: 50),
                        Type = c.Int(nullable: false),
                        IsMandatory = c.Boolean(nullable: false),
                        MetaData = c.Int(nullable: false),
                        Entity = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        Updated = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomField_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomField_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
            CreateTable(
                "Stock.CustomFieldListItem",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CustomFieldInternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 50),
                        Description = c.String(nullable: false, maxLength: 400),
                        Value = c.String(nullable: false, maxLength: 50),
                        ListOrder = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        Updated = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomFieldListItem_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomFieldListItem_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.CustomField", t => t.CustomFieldInternalId)
                .Index(t => t.CustomFieldInternalId);
            
            CreateTable(
                "Stock.ItemCustomFieldValue",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        ItemInternalId = c.Int(nullable: false),
                        CustomerId = c.String(),
                        CustomFieldInternalId = c.Int(nullable: false),
                        IsActive = c.String(),
                        Value = c.String(nullable: false, maxLength: 400),
                        Entity = c.String(nullable: false, maxLength: 50),
                        CreatedInternalBy = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        UpdatedInternalBy = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        Updated = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemCustomFieldValue_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemCustomFieldValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.CustomField", t => t.CustomFieldInternalId)
                .ForeignKey("Stock.Item", t => t.ItemInternalId)
                .Index(t => t.ItemInternalId)
                .Index(t => t.CustomFieldInternalId);
            
            CreateTable(
                "Stock.SerializedItemInstanceCustomFieldValue",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        SerializedItemInstanceInternalId = c.Int(nullable: false),
                        CustomerId = c.String(),
                        CustomFieldInternalId = c.Int(nullable: false),
                        IsActive = c.String(),
                        Value = c.String(nullable: false, maxLength: 400),
                        Entity = c.String(nullable: false, maxLength: 50),
                        CreatedInternalBy = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        UpdatedInternalBy = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        Updated = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_SerializedItemInstanceCustomFieldValue_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_SerializedItemInstanceCustomFieldValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.CustomField", t => t.CustomFieldInternalId)
                .ForeignKey("Stock.SerializedItemInstance", t => t.SerializedItemInstanceInternalId)
                .Index(t => t.SerializedItemInstanceInternalId)
                .Index(t => t.CustomFieldInternalId);
            
            CreateTable(
                "Stock.StockCustomFieldValue",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        StockInternalId = c.Int(nullable: false),
                        CustomerId = c.String(),
                        CustomFieldInternalId = c.Int(nullable: false),
                        IsActive = c.String(),
                        Value = c.String(nullable: false, maxLength: 400),
                        Entity = c.String(nullable: false, maxLength: 50),
                        CreatedInternalBy = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        UpdatedInternalBy = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        Updated = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_StockCustomFieldValue_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_StockCustomFieldValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.CustomField", t => t.CustomFieldInternalId)
                .ForeignKey("Stock.Stock", t => t.StockInternalId)
                .Index(t => t.StockInternalId)
                .Index(t => t.CustomFieldInternalId);
            
            this.CreateEntityUniqueIndex("UQ_CustomField_Id", schemaName: "Stock", tableName: "CustomField", columnNames: null, isUnique: true);
            
            this.CreateEntityUniqueIndex("UQ_CustomField_Name", schemaName: "Stock", tableName: "CustomField", columnNames: new[] { "CustomerId", "Name", "Entity" }, isUnique: true);
            this.CreateEntityUniqueIndex("UQ_CustomFieldListItem_Name", schemaName: "Stock", tableName: "CustomFieldListItem", columnNames: new[] { "CustomerId", "CustomFieldId", "Name" }, isUnique: true);
        }
        
        public override void Down()
        {
            DropForeignKey("Stock.ItemCustomFieldValue", "ItemInternalId", "Stock.Item");
            DropForeignKey("Stock.ItemCustomFieldValue", "CustomFieldInternalId", "Stock.CustomField");
            DropForeignKey("Stock.StockCustomFieldValue", "StockInternalId", "Stock.Stock");
            DropForeignKey("Stock.StockCustomFieldValue", "CustomFieldInternalId", "Stock.CustomField");
            DropForeignKey("Stock.SerializedItemInstanceCustomFieldValue", "SerializedItemInstanceInternalId", "Stock.SerializedItemInstance");
            DropForeignKey("Stock.SerializedItemInstanceCustomFieldValue", "CustomFieldInternalId", "Stock.CustomField");
            DropForeignKey("Stock.CustomFieldListItem", "CustomFieldInternalId", "Stock.CustomField");
            DropIndex("Stock.StockCustomFieldValue", new[] { "CustomFieldInternalId" });
            DropIndex("Stock.StockCustomFieldValue", new[] { "StockInternalId" });
            DropIndex("Stock.SerializedItemInstanceCustomFieldValue", new[] { "CustomFieldInternalId" });
            DropIndex("Stock.SerializedItemInstanceCustomFieldValue", new[] { "SerializedItemInstanceInternalId" });
            DropIndex("Stock.CustomFieldListItem", new[] { "CustomFieldInternalId" });
            DropIndex("Stock.ItemCustomFieldValue", new[] { "CustomFieldInternalId" });
            DropIndex("Stock.ItemCustomFieldValue", new[] { "ItemInternalId" });
            DropTable("Stock.StockCustomFieldValue",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_StockCustomFieldValue_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_StockCustomFieldValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.SerializedItemInstanceCustomFieldValue",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_SerializedItemInstanceCustomFieldValue_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_SerializedItemInstanceCustomFieldValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.ItemCustomFieldValue",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemCustomFieldValue_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemCustomFieldValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.CustomFieldListItem",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomFieldListItem_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomFieldListItem_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.CustomField",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CustomField_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_CustomField_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
