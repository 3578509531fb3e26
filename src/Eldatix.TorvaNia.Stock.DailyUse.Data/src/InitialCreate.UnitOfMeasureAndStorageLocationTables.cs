/*
 * Part of an Entity Framework 6 code-first migration whose Up step creates three tables: units of
 * measure, storage locations and usage settings. Each table is built with a CreateTable call that
 * maps columns through an anonymous type, and is then keyed on its integer Id column. No foreign
 * keys or indexes are declared here, so the database does not check columns such as
 * DescriptionTranslationViewId or LastModifiedSystemId against other rows. Since no table refers
 * to another, the three calls could run in any order.
 */
using System;
using System.Data.Entity.Migrations;
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class InitialCreate : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        /// <summary>
        /// EF calls Up when it moves the database forward past this migration. The CreateTable
        /// calls only record operations, and the migrator turns them into DDL once Up has returned.
        /// </summary>
        public override void Up()
        {
            // Every column in this table is required. Id has no identity: true, so the database
            // generates no key and each insert must supply its own Id. The DateTimeOffset columns
            // use precision 7, which keeps fractional seconds to 100-nanosecond ticks and also
            // stores the offset.
            CreateTable(
                "dbo.UnitOfMeasures",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        SortOrder = c.Int(nullable: false),
                        Unit = c.String(nullable: false, maxLength: 50),
                        Display = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 50),
                        DescriptionTranslationViewId = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        LastModifiedSystemId = c.Int(nullable: false),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModifiedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            // Code, Description, DescriptionHash, Building, Room, ValidUntil and Notes leave
            // nullable unset, so they accept nulls; all the other columns are required. A null
            // ValidUntil means no end date is stored. maxLength sets each column's width: 100
            // characters for Description and Notes, and 50 for the other strings.
            CreateTable(
                "dbo.StorageLocations",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        Code = c.String(maxLength: 50),
                        SortOrder = c.Int(nullable: false),
                        Description = c.String(maxLength: 100),
                        DescriptionHash = c.String(maxLength: 50),
                        Building = c.String(maxLength: 50),
                        Room = c.String(maxLength: 50),
                        ValidUntil = c.DateTimeOffset(precision: 7),
                        Notes = c.String(maxLength: 100),
                        TimeZoneInformation = c.String(nullable: false, maxLength: 50),
                        DescriptionTranslationViewId = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        LastModifiedSystemId = c.Int(nullable: false),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModifiedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedSystemId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Most columns are required boolean or integer switches. Only DefaultQuantity and
            // CurrencyCode accept nulls, so a settings row may leave both unset. CurrencyCode
            // holds at most 10 characters. As in the other two tables, the database does not
            // generate Id, so the caller must supply it.
            CreateTable(
                "dbo.UsageSettings",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        SortOrder = c.Int(nullable: false),
                        AllowNegativeStock = c.Boolean(nullable: false),
                        AllowManualBooking = c.Boolean(nullable: false),
                        RequireCostCenter = c.Boolean(nullable: false),
                        DateTimeDisplayFormat = c.Int(nullable: false),
                        ShowPrices = c.Boolean(nullable: false),
                        ShowImages = c.Boolean(nullable: false),
                        ConfirmBooking = c.Boolean(nullable: false),
                        DefaultQuantity = c.Int(),
                        CurrencyCode = c.String(maxLength: 10),
                        DecimalDisplayFormat = c.Int(nullable: false),
                        UseBarcodeScanner = c.Boolean(nullable: false),
                        UseRfid = c.Boolean(nullable: false),
                        PrintLabels = c.Boolean(nullable: false),
                        SendNotifications = c.Boolean(nullable: false),
                        AutoReorder = c.Boolean(nullable: false),
                        TrackSerialNumbers = c.Boolean(nullable: false),
                        MinDecimal = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        LastModifiedSystemId = c.Int(nullable: false),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModifiedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedSystemId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
    }
}
