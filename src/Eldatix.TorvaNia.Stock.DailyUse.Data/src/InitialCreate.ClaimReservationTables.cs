/*
 * Defines the database schema for stock daily-use claims and reservations as an Entity Framework 6
 * migration. Up creates six tables in the StockDailyUse schema: three status lookup tables, a
 * claim reservation table tied to one of them, and a claim table that points at the other two and
 * owns line items. Down removes foreign keys, then indexes, then tables, so that it undoes exactly
 * what Up builds and the migration can be rolled back.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class InitialCreate : DbMigration
    {
        /// <summary>
        /// In each CreateTable call, the lambda's anonymous type declares the columns: property
        /// names become column names, and nullable: false makes a column NOT NULL. The audit
        /// columns CreatedBy, UpdatedBy, CreatedDate and UpdatedDate are required on every table,
        /// so every insert must supply them.
        /// </summary>
        public override void Up()
        {
            // Id has no identity option, so the database does not generate it and each insert must
            // supply a unique value. Because the foreign key uses cascadeDelete, deleting a
            // ClaimReservationStatus row also deletes every ClaimReservation row that refers to
            // it.
            CreateTable(
                "StockDailyUse.ClaimReservation",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        RequestNumber = c.String(nullable: false, maxLength: 50),
                        LineItemNumber = c.Int(nullable: false),
                        ErpMaterialCode = c.String(nullable: false, maxLength: 100),
                        StorageLocation = c.Int(nullable: false),
                        OrderQuantity = c.Int(nullable: false),
                        ShipFromSiteERPId = c.String(nullable: false, maxLength: 150),
                        ReservedQuantity = c.Int(nullable: false),
                        IsReserved = c.Boolean(nullable: false),
                        ClaimReservationStatusId = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        UpdatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("StockDailyUse.ClaimReservationStatus", t => t.ClaimReservationStatusId, cascadeDelete: true)
                .Index(t => t.ClaimReservationStatusId);
            
            // This status lookup table has a database-generated Id. IsActivated is stored as a
            // required integer, not a boolean column.
            CreateTable(
                "StockDailyUse.ClaimReservationStatus",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Code = c.String(nullable: false, maxLength: 50),
                        DisplayText = c.String(nullable: false, maxLength: 50),
                        IsActivated = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        UpdatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            // It has the same column layout as ClaimReservationStatus, and
            // MowDailyuseClaim.DailyuseComfirmationStatusId refers to its Id.
            CreateTable(
                "StockDailyUse.ConfirmationStatus",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Code = c.String(nullable: false, maxLength: 50),
                        DisplayText = c.String(nullable: false, maxLength: 50),
                        IsActivated = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        UpdatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            // String columns declared with c.String() and no options are nullable and, on SQL
            // Server, unbounded nvarchar(max), unlike the length-limited audit strings. Deleting a
            // MowDailyuseClaim row cascades through DailyuseClaimId to all of its line items.
            CreateTable(
                "StockDailyUse.MOWcbsLineitem",
                c => new
                    {
                        MOWcbsLineitemId = c.Int(nullable: false, identity: true),
                        DailyuseClaimId = c.Int(nullable: false),
                        EquipmentIds = c.String(),
                        OrderIds = c.String(),
                        ErpLineitemId = c.String(),
                        ErpMaterialCode = c.String(),
                        OrderQuantity = c.Int(nullable: false),
                        DailyuseReservedQuantity = c.Int(nullable: false),
                        DailyuseIsReserved = c.Boolean(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        UpdatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.MOWcbsLineitemId)
                .ForeignKey("StockDailyUse.MowDailyuseClaim", t => t.DailyuseClaimId, cascadeDelete: true)
                .Index(t => t.DailyuseClaimId);
            
            // Each claim must reference both a ReservationStatus row and a ConfirmationStatus row.
            // Both keys cascade, so deleting a status row removes its claims and, through the line
            // item key, their line items too. Column names are used exactly as spelled, including
            // DailyuseComfirmationStatusId, so any mapping or query must match them.
            CreateTable(
                "StockDailyUse.MowDailyuseClaim",
                c => new
                    {
                        DailyuseClaimID = c.Int(nullable: false, identity: true),
                        DailyuseErpLineitemId = c.String(nullable: false, maxLength: 50),
                        DailyuseClaimRequestNumber = c.String(nullable: false, maxLength: 50),
                        DailyuseMaterialCode = c.String(nullable: false, maxLength: 50),
                        DailyuseQuantity = c.Int(nullable: false),
                        ShipFromSiteERPId = c.String(nullable: false, maxLength: 50),
                        DailyuseReservedQuantity = c.Int(nullable: false),
                        DailyuseIsReserved = c.Boolean(nullable: false),
                        DailyuseReservationStatusId = c.Int(nullable: false),
                        ClaimCreatedTime = c.DateTimeOffset(nullable: false, precision: 7),
                        DailyuseComfirmationStatusId = c.Int(nullable: false),
                        DailyuseClaimTransactionId = c.String(nullable: false, maxLength: 50),
                        DailyuseClaimCreatedBy = c.String(nullable: false, maxLength: 50),
                        DailyuseClaimCreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        DailyuseClaimUpdatedBy = c.String(nullable: false, maxLength: 50),
                        DailyuseClaimUpdatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.DailyuseClaimID)
                .ForeignKey("StockDailyUse.ConfirmationStatus", t => t.DailyuseComfirmationStatusId, cascadeDelete: true)
                .ForeignKey("StockDailyUse.ReservationStatus", t => t.DailyuseReservationStatusId, cascadeDelete: true)
                .Index(t => t.DailyuseReservationStatusId)
                .Index(t => t.DailyuseComfirmationStatusId);
            
            // This is the lookup table for MowDailyuseClaim.DailyuseReservationStatusId, with the
            // same columns as the other status tables.
            CreateTable(
                "StockDailyUse.ReservationStatus",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Code = c.String(nullable: false, maxLength: 50),
                        DisplayText = c.String(nullable: false, maxLength: 50),
                        IsActivated = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        UpdatedBy = c.String(nullable: false, maxLength: 50),
                        UpdatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        /// <summary>
        /// The steps run in this order because a table cannot be dropped while another table still
        /// holds a foreign key to it.
        /// </summary>
        public override void Down()
        {
            // Each foreign key is identified by its dependent table, dependent column and
            // principal table, matching a ForeignKey call in Up. All four are dropped before any
            // table.
            DropForeignKey("StockDailyUse.MOWcbsLineitem", "DailyuseClaimId", "StockDailyUse.MowDailyuseClaim");
            DropForeignKey("StockDailyUse.MowDailyuseClaim", "DailyuseReservationStatusId", "StockDailyUse.ReservationStatus");
            DropForeignKey("StockDailyUse.MowDailyuseClaim", "DailyuseComfirmationStatusId", "StockDailyUse.ConfirmationStatus");
            DropForeignKey("StockDailyUse.ClaimReservation", "ClaimReservationStatusId", "StockDailyUse.ClaimReservationStatus");
            // The indexes that Up created on the foreign key columns are dropped once no
            // constraint uses those columns.
            DropIndex("StockDailyUse.MowDailyuseClaim", new[] { "DailyuseComfirmationStatusId" });
            DropIndex("StockDailyUse.MowDailyuseClaim", new[] { "DailyuseReservationStatusId" });
            DropIndex("StockDailyUse.MOWcbsLineitem", new[] { "DailyuseClaimId" });
            DropIndex("StockDailyUse.ClaimReservation", new[] { "ClaimReservationStatusId" });
            // With no constraints left, the six tables could be dropped in any order; this
            // sequence reverses the order in which Up creates them.
            DropTable("StockDailyUse.ReservationStatus");
            DropTable("StockDailyUse.MowDailyuseClaim");
            DropTable("StockDailyUse.MOWcbsLineitem");
            DropTable("StockDailyUse.ConfirmationStatus");
            DropTable("StockDailyUse.ClaimReservationStatus");
            DropTable("StockDailyUse.ClaimReservation");
        }
    }
}
