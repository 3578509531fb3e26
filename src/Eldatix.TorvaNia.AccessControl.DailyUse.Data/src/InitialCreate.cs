/*
 * Builds and removes the AccessControl schema's three tables for access permissions, user groups
 * and users, as a single Entity Framework 6 migration. Up creates each table with its identity
 * key, foreign keys, indexes and DynamicFilters annotations, and Down undoes these in the opposite
 * order. The other half of the partial class implements IMigrationMetadata: it gives the migration
 * its Id, reads its Target model from the embedded resources, and returns null for Source. The
 * migrator runs Up when applying this migration and Down when rolling back past it, so any change
 * to one must be mirrored in the other.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using EntityFramework.DynamicFilters;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        /// <summary>
        /// Each table gets an identity integer InternalId as primary key plus the same block of
        /// bookkeeping columns: a required Name, the IsDeleted flag, nullable deleter and modifier
        /// ids and times, and a required CreationTime, with the DateTimeOffset columns kept to
        /// seven fractional-second digits.
        /// </summary>
        public override void Up()
        {
            // Every permission flag here is NOT NULL with no default value, so each insert must
            // supply all of them. The cascade on AccessPermission_InternalId means deleting a
            // permission row also deletes every group that points at it, and the index on that
            // column serves the join and the cascade lookup. The annotation keys follow
            // DynamicFilter_<table>_<filter> and record the CustomerId and IsDeleted filters so
            // later migrations can compare them with the model.
            CreateTable(
                "AccessControl.UserGroupView",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        IsAdmin = c.Boolean(nullable: false),
                        AllowScreenDesignAdministration = c.Boolean(nullable: false),
                        CreateLineInScreenDesignAdministration = c.Boolean(nullable: false),
                        UpdateLineInScreenDesignAdministration = c.Boolean(nullable: false),
                        DeleteLineInScreenDesignAdministration = c.Boolean(nullable: false),
                        AllowLocationAdministration = c.Boolean(nullable: false),
                        CreateLocationLine = c.Boolean(nullable: false),
                        AllowUserProfileAdministration = c.Boolean(nullable: false),
                        AllowEditAssignedUnitGroups = c.Boolean(nullable: false),
                        AllowViewAssignedUnitGroups = c.Boolean(nullable: false),
                        AllowEditAssignedCounters = c.Boolean(nullable: false),
                        AllowViewAssignedCounters = c.Boolean(nullable: false),
                        AllowUserGroupAdminApplyTo = c.Boolean(nullable: false),
                        AllowUnitDataAdministration = c.Boolean(nullable: false),
                        UpdateUnitDataLine = c.Boolean(nullable: false),
                        ExportToExcel = c.Boolean(nullable: false),
                        AllowTechnicalDataAdministration = c.Boolean(nullable: false),
                        AllowEditCounterReportingUnit = c.Boolean(nullable: false),
                        IdEx = c.String(nullable: false, maxLength: 50),
                        AccessPermission_InternalId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 50),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Int(),
                        DeletionTime = c.DateTimeOffset(precision: 7),
                        LastModificationTime = c.DateTimeOffset(precision: 7),
                        LastModifierUserId = c.Int(),
                        CreationTime = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatorUserId = c.Int(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UserGroupView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UserGroupView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("AccessControl.AccessPermissionView", t => t.AccessPermission_InternalId, cascadeDelete: true)
                .Index(t => t.AccessPermission_InternalId);
            
            // This table holds no foreign key of its own but is the target of one from each other
            // table, both with cascade delete, so removing a row here also removes the
            // UserGroupView and UserView rows whose foreign key names it. Its flags, like the
            // group's, are all required booleans without defaults.
            CreateTable(
                "AccessControl.AccessPermissionView",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        UserPermission_AllowScreenAdministration = c.Boolean(nullable: false),
                        UserPermission_CreateLine = c.Boolean(nullable: false),
                        UserPermission_RetireLine = c.Boolean(nullable: false),
                        UserPermission_DeleteLine = c.Boolean(nullable: false),
                        UserPermission_ExportLogToExcel = c.Boolean(nullable: false),
                        UserPermission_CopySelectedCells = c.Boolean(nullable: false),
                        UserPermission_PasteStructureToSelectedCells = c.Boolean(nullable: false),
                        UserPermission_PasteContentToSelectedCells = c.Boolean(nullable: false),
                        UserPermission_GridSetQuantityAdministration = c.Boolean(nullable: false),
                        UserPermission_UnLockCheckOutQty = c.Boolean(nullable: false),
                        UserPermission_CreateReplenishmentOrder = c.Boolean(nullable: false),
                        UserPermission_LogSingleCut = c.Boolean(nullable: false),
                        UserPermission_ToolStatusUpdate = c.Boolean(nullable: false),
                        UserPermission_BulkToolStatusUpdate = c.Boolean(nullable: false),
                        UserPermission_ReportStockCount = c.Boolean(nullable: false),
                        UserPermission_ReportCutActivity = c.Boolean(nullable: false),
                        UserPermission_GridSetupManager = c.Boolean(nullable: false),
                        UserPermission_ReportColorCode = c.Boolean(nullable: false),
                        UserPermission_EditLineProperty = c.Boolean(nullable: false),
                        UserPermission_UseLaserPointer = c.Boolean(nullable: false),
                        UserPermission_DeleteLastTransaction = c.Boolean(nullable: false),
                        IdEx = c.String(nullable: false, maxLength: 50),
                        Name = c.String(nullable: false, maxLength: 50),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Int(),
                        DeletionTime = c.DateTimeOffset(precision: 7),
                        LastModificationTime = c.DateTimeOffset(precision: 7),
                        LastModifierUserId = c.Int(),
                        CreationTime = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatorUserId = c.Int(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_AccessPermissionView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_AccessPermissionView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
            
            // Account, email and display name strings may hold up to 100 characters, and
            // SecurityStamp is the only string column that accepts null. LockoutEndDateUtc gives
            // no precision, so it takes the provider's default. Only the permission key cascades:
            // the group key does not, so deleting, for example, group 5 while any user still has
            // InternalUserGroupId 5 is rejected by the database until those users are moved or
            // removed.
            CreateTable(
                "AccessControl.UserView",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        AccountId = c.String(nullable: false, maxLength: 100),
                        IsSeasonalUser = c.Boolean(nullable: false),
                        Email = c.String(nullable: false, maxLength: 100),
                        DisplayName = c.String(nullable: false, maxLength: 100),
                        EmailConfirmationCode = c.String(nullable: false, maxLength: 100),
                        PasswordResetCode = c.String(nullable: false, maxLength: 100),
                        SecurityStamp = c.String(maxLength: 50),
                        TwoFactorEnabled = c.Boolean(nullable: false),
                        PhoneNumber = c.String(nullable: false, maxLength: 50),
                        PhoneNumberConfirmed = c.Boolean(nullable: false),
                        AccessFailedCount = c.Int(nullable: false),
                        LockoutEnabled = c.Boolean(nullable: false),
                        LockoutEndDateUtc = c.DateTimeOffset(),
                        LastPasswordChangedTime = c.DateTimeOffset(precision: 7),
                        SupportedDestWarehouse = c.String(nullable: false, maxLength: 50),
                        IsEmailConfirmed = c.Boolean(nullable: false),
                        InternalAccessPermissionId = c.Int(nullable: false),
                        InternalUserGroupId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 50),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Int(),
                        DeletionTime = c.DateTimeOffset(precision: 7),
                        LastModificationTime = c.DateTimeOffset(precision: 7),
                        LastModifierUserId = c.Int(),
                        CreationTime = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatorUserId = c.Int(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UserView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UserView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("AccessControl.AccessPermissionView", t => t.InternalAccessPermissionId, cascadeDelete: true)
                .ForeignKey("AccessControl.UserGroupView", t => t.InternalUserGroupId)
                .Index(t => t.InternalAccessPermissionId)
                .Index(t => t.InternalUserGroupId);
            
        }
        
        /// <summary>
        /// Reverses Up in dependency order: constraints first, then indexes, then tables, so no
        /// drop ever meets an object that still depends on the thing being removed.
        /// </summary>
        public override void Down()
        {
            // Foreign keys go first because a table cannot be dropped while a constraint on
            // another table still refers to it; each is named by dependent table, column and
            // principal table, matching how Up declared it.
            DropForeignKey("AccessControl.UserView", "InternalUserGroupId", "AccessControl.UserGroupView");
            DropForeignKey("AccessControl.UserView", "InternalAccessPermissionId", "AccessControl.AccessPermissionView");
            DropForeignKey("AccessControl.UserGroupView", "AccessPermission_InternalId", "AccessControl.AccessPermissionView");
            // The indexes Up created on the foreign key columns are dropped explicitly before
            // their tables.
            DropIndex("AccessControl.UserView", new[] { "InternalAccessPermissionId" });
            DropIndex("AccessControl.UserView", new[] { "InternalUserGroupId" });
            DropIndex("AccessControl.UserGroupView", new[] { "AccessPermission_InternalId" });
            // removedAnnotations repeats Up's two filter entries so that rolling back records
            // those annotations as removed rather than leaving them on the model.
            DropTable("AccessControl.UserView",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UserView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UserView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Dropping the referenced permission table ahead of UserGroupView works only because
            // all three foreign keys were already removed above.
            DropTable("AccessControl.AccessPermissionView",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_AccessPermissionView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_AccessPermissionView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // The group table goes last, again passing the same filter annotations that Up added
            // for it.
            DropTable("AccessControl.UserGroupView",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UserGroupView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UserGroupView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
