/*
 * Schema migration for the Stock tables, paired with the metadata part of the same class that
 * supplies its migration id and target model. Up attaches two dynamic-filter annotations to
 * Stock.Return and caps UserName at 100 characters on Stock.Pick and Stock.Return. Down undoes the
 * same changes in reverse order, so running Up then Down leaves the columns unbounded and the
 * annotations gone.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public partial class ReturnForRecycleChanges : DbMigration
    {
        /// <summary>
        /// Applied when the database is migrated forward past this migration; all its steps are
        /// table annotation or column changes, with no data moved.
        /// </summary>
        public override void Up()
        {
            // The column list restates every column of Stock.Return as it already stands, because
            // AlterTableAnnotations takes the full table shape; only the annotations dictionary
            // changes anything. Each entry goes from null to the DynamicFilters definition type
            // name, which adds the Recycle_CustomerId and Recycle_IsDeleted filters to the table.
            AlterTableAnnotations(
                "Stock.Return",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CustomerNo = c.String(nullable: false, maxLength: 50),
                        CustomerName = c.String(maxLength: 50),
                        Code = c.String(nullable: false, maxLength: 50),
                        BranchPlant = c.String(nullable: false, maxLength: 50),
                        Quantity = c.Int(nullable: false),
                        Description = c.String(maxLength: 100),
                        DescriptionShort = c.String(),
                        Unit = c.String(nullable: false, maxLength: 50),
                        BinId = c.Int(nullable: false),
                        Serial = c.Boolean(nullable: false),
                        ErrorCode = c.Int(nullable: false),
                        CustomerLocation = c.String(nullable: false, maxLength: 50),
                        CreateTime = c.DateTimeOffset(nullable: false, precision: 7),
                        DeviceId = c.String(nullable: false, maxLength: 50),
                        ImportTime = c.DateTimeOffset(nullable: false, precision: 7),
                        ErrorText = c.String(),
                        CustomerId = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_Recycle_CustomerId",
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                    { 
                        "DynamicFilter_Recycle_IsDeleted",
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Gives UserName a 100-character limit, so any value longer than 100 characters no
            // longer fits the column.
            AlterColumn("Stock.Pick", "UserName", c => c.String(maxLength: 100));
            // Same limit on Stock.Return, so UserName matches across Pick and Return.
            AlterColumn("Stock.Return", "UserName", c => c.String(maxLength: 100));
        }
        
        /// <summary>
        /// Reverses Up step by step in the opposite order, so the column changes are undone before
        /// the annotations.
        /// </summary>
        public override void Down()
        {
            // A plain c.String() with no maxLength returns UserName to an unbounded string.
            AlterColumn("Stock.Return", "UserName", c => c.String());
            AlterColumn("Stock.Pick", "UserName", c => c.String());
            // Mirror of the Up call with old and new values swapped: each filter annotation goes
            // from the definition name back to null, which removes it. The column list must stay
            // identical to the one in Up.
            AlterTableAnnotations(
                "Stock.Return",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CustomerNo = c.String(nullable: false, maxLength: 50),
                        CustomerName = c.String(maxLength: 50),
                        Code = c.String(nullable: false, maxLength: 50),
                        BranchPlant = c.String(nullable: false, maxLength: 50),
                        Quantity = c.Int(nullable: false),
                        Description = c.String(maxLength: 100),
                        DescriptionShort = c.String(),
                        Unit = c.String(nullable: false, maxLength: 50),
                        BinId = c.Int(nullable: false),
                        Serial = c.Boolean(nullable: false),
                        ErrorCode = c.Int(nullable: false),
                        CustomerLocation = c.String(nullable: false, maxLength: 50),
                        CreateTime = c.DateTimeOffset(nullable: false, precision: 7),
                        DeviceId = c.String(nullable: false, maxLength: 50),
                        ImportTime = c.DateTimeOffset(nullable: false, precision: 7),
                        ErrorText = c.String(),
                        CustomerId = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_Recycle_CustomerId",
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                    { 
                        "DynamicFilter_Recycle_IsDeleted",
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                });
            
        }
    }
}
