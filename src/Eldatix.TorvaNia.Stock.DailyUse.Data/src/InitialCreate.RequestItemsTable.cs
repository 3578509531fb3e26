/*
 * Defines an Entity Framework migration step that, when applied, creates a single request-items
 * table in the dbo schema with an integer primary key on Id, request and item details, approval
 * flags, expense references and audit columns.
 */
using System;
using System.Data.Entity.Migrations;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public sealed partial class InitialCreate : DbMigration
    {
        /// <summary>
        /// Up only adds the table and its primary key, so the many *Id columns get no foreign keys
        /// or indexes here.
        /// </summary>
        public override void Up()
        {
            // Columns built with c.Int() or c.Decimal() without nullable: false are nullable, so
            // ItemId, SupplierId and UnitPrice may hold NULL. Id is not marked identity, so
            // inserts must supply its value instead of the database generating one. Quantity and
            // UnitPrice use precision 18, scale 2: a value such as 12.345 is stored with two
            // decimal places. CreatedTime and ModifiedTime keep seven fractional-second digits
            // plus the UTC offset. CreatedBy, ModifiedBy, RequestSource and AssignTo are required
            // strings of at most 50 characters.
            CreateTable(
                "dbo.RequestItemss",
                c => new
                {
                    Id = c.Int(nullable: false),
                    CompanyCode = c.String(nullable: false, maxLength: 50),
                    RequestNo = c.String(nullable: false, maxLength: 100),
                    Status = c.String(maxLength: 50),
                    ItemDescription = c.String(maxLength: 400),
                    RequestId = c.Int(nullable: false),
                    Priority = c.Int(nullable: false),
                    RequestReason = c.Int(nullable: false),
                    ItemId = c.Int(),
                    ItemCode = c.String(maxLength: 50),
                    MeasurementCode = c.String(maxLength: 50),
                    MeasurementId = c.Int(),
                    IsForemanApprovalRequired = c.Boolean(nullable: false),
                    IsUserApprovalRequired = c.Boolean(nullable: false),
                    IsBudgetCheckRequired = c.Boolean(nullable: false),
                    JustificationId = c.Int(),
                    JustificationCode = c.String(maxLength: 50),
                    RequestSource = c.String(nullable: false, maxLength: 50),
                    AssignTo = c.String(nullable: false, maxLength: 50),
                    Quantity = c.Decimal(nullable: false, precision: 18, scale: 2),
                    CurrencyCode = c.String(maxLength: 50),
                    ApprovalStatus = c.Int(nullable: false),
                    SupplyOrganizationId = c.Int(),
                    CostCenterId = c.Int(),
                    WorkCenterId = c.Int(),
                    ExpenseCode1Id = c.Int(),
                    ExpenseCode2Id = c.Int(),
                    SupplierCode = c.String(maxLength: 50),
                    ApprovedBy = c.String(maxLength: 50),
                    ExpenseCode3Id = c.Int(),
                    ExpenseCode4Id = c.Int(),
                    ExpenseCode5Id = c.Int(),
                    UnitPrice = c.Decimal(precision: 18, scale: 2),
                    ExpenseCode6Id = c.Int(),
                    ExpenseCode7Id = c.Int(),
                    ExpenseCode8Id = c.Int(),
                    SupplierId = c.Int(),
                    Location = c.String(maxLength: 400),
                    Operation = c.String(maxLength: 400),
                    ApprovalComment = c.String(maxLength: 400),
                    LineNo = c.Int(nullable: false),
                    IsDeleted = c.Boolean(nullable: false),
                    Version = c.Int(nullable: false),
                    CreatedBy = c.String(nullable: false, maxLength: 50),
                    CreatedTime = c.DateTimeOffset(nullable: false, precision: 7),
                    ModifiedBy = c.String(nullable: false, maxLength: 50),
                    ModifiedTime = c.DateTimeOffset(nullable: false, precision: 7)
                })
                .PrimaryKey(t => t.Id);

        }
    }
}
