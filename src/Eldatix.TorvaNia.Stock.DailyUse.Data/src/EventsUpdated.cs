/*
 * Schema migration for the Stock.Return table, run by Entity Framework 6 migrations. Up clears two
 * dynamic-filter table annotations and then drops the Reason column. Down undoes both steps in
 * reverse order, so Up followed by Down restores the table's shape but not its Reason data. The
 * two methods share no state and are invoked by the migrations runner rather than called directly.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public partial class EventsUpdated : DbMigration
    {
        /// <summary>
        /// Steps run in the order written: the annotations change first and the column is removed
        /// second.
        /// </summary>
        public override void Up()
        {
            // The anonymous type restates the table's column definitions, which this call takes
            // alongside the annotation changes, and leaves column shapes as they are. Each
            // AnnotationValues pair goes from the stored filter-definition value to null, which
            // removes the annotation named by its key.
            AlterTableAnnotations(
                "Stock.Return",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        NamePrefix = c.String(nullable: false, maxLength: 50),
                        Number = c.String(maxLength: 50),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        Status = c.Int(nullable: false),
                        Type = c.String(maxLength: 100),
                        PartnerId = c.String(),
                        PartnerName = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        ExecutedBy = c.Int(nullable: false),
                        ApprovedBy = c.String(nullable: false, maxLength: 50),
                        ApprovedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        RejectedBy = c.String(nullable: false, maxLength: 50),
                        RejectedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        WarehouseId = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_Scrap_CustomerId", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                    { "DynamicFilter_Scrap_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            
            // Removes the column and every value it held, so Down cannot bring that data back.
            DropColumn("Stock.Return", "Reason");
        }
        
        /// <summary>
        /// Mirrors Up in reverse, adding the column back first and then restoring the annotations
        /// that Up removed.
        /// </summary>
        public override void Down()
        {
            // Recreates Reason as a nullable string with no length limit, so every existing row
            // gets null in it.
            AddColumn("Stock.Return", "Reason", c => c.String());
            // Uses the same column list as Up, but each annotation goes from null back to the
            // filter-definition value, which re-adds both annotations.
            AlterTableAnnotations(
                "Stock.Return",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        NamePrefix = c.String(nullable: false, maxLength: 50),
                        Number = c.String(maxLength: 50),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        Status = c.Int(nullable: false),
                        Type = c.String(maxLength: 100),
                        PartnerId = c.String(),
                        PartnerName = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        ExecutedBy = c.Int(nullable: false),
                        ApprovedBy = c.String(nullable: false, maxLength: 50),
                        ApprovedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        RejectedBy = c.String(nullable: false, maxLength: 50),
                        RejectedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        WarehouseId = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_Scrap_CustomerId", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                    { "DynamicFilter_Scrap_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                });
            
        }
    }
}
