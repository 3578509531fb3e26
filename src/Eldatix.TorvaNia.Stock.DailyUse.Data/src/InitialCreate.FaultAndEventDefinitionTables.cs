/*
 * Defines an Entity Framework 6 migration step that creates four tables for fault and event data
 * and can remove them again. Up builds each table with CreateTable and a primary key on its Id
 * column, and Down drops the same four tables in the reverse order. All four tables end with the
 * same ReasonCode, IsDeleted and Language columns and the same creator and modifier audit columns.
 * No table references another through a foreign key.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class InitialCreate : DbMigration
    {
        /// <summary>
        /// Every Id is declared without identity: true, so the database generates no key values and
        /// each insert must supply its own unique Id. The audit timestamps are DateTimeOffset
        /// columns with precision 7, which keeps the UTC offset and sub-second detail down to
        /// 100-nanosecond ticks.
        /// </summary>
        public override void Up()
        {
            // Description, Reasoning, Reaction and Type are the only optional text columns here.
            // FaultCode allows up to 100 characters, twice the 50 that FaultDefinitions allows for
            // its FaultCode, so codes are not interchangeable by length between the two tables.
            CreateTable(
                "dbo.DerivationFaults",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        FaultCode = c.String(nullable: false, maxLength: 100),
                        Description = c.String(maxLength: 400),
                        Reasoning = c.String(maxLength: 400),
                        Reaction = c.String(maxLength: 400),
                        Type = c.String(maxLength: 50),
                        ShowAsError = c.Boolean(nullable: false),
                        Application = c.String(nullable: false, maxLength: 50),
                        Priority = c.Int(nullable: false),
                        Category = c.String(nullable: false, maxLength: 50),
                        ReasonCode = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Language = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedAt = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            // Description is required and capped at 150 characters, unlike the optional
            // 400-character texts in DerivationFaults. A longer value cannot be stored, and Up
            // declares no unique index, so duplicate EventCode values are not rejected.
            CreateTable(
                "dbo.EventDefinitions",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        EventCode = c.String(nullable: false, maxLength: 50),
                        ComponentType = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Level = c.Int(nullable: false),
                        Priority = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 150),
                        ReasonCode = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Language = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedAt = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            // IsRestricted, VisibilityLevel and IsCyclic are smallint columns holding numbers from
            // -32768 to 32767, while IsActive is a bit column. Mapped entity properties must use
            // short and bool to match. EventCode and Identifier may be null here, unlike EventCode
            // in EventDefinitions.
            CreateTable(
                "dbo.UserEvents",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        IsRestricted = c.Short(nullable: false),
                        VisibilityLevel = c.Short(nullable: false),
                        IsCyclic = c.Short(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        Message = c.String(maxLength: 400),
                        EventCode = c.String(maxLength: 50),
                        ComponentType = c.Int(nullable: false),
                        Identifier = c.String(maxLength: 50),
                        Level = c.Int(nullable: false),
                        BusinessArea = c.String(nullable: false, maxLength: 50),
                        ReasonCode = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Language = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedAt = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            // Has the same shape as EventDefinitions, with FaultCode, FaultType and Severity in
            // the places of EventCode, ComponentType and Level.
            CreateTable(
                "dbo.FaultDefinitions",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        FaultCode = c.String(nullable: false, maxLength: 50),
                        FaultType = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        Severity = c.Int(nullable: false),
                        Priority = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 150),
                        ReasonCode = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Language = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedAt = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedAt = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        /// <summary>
        /// Dropping a table discards all of its rows, so running Down after data has been stored
        /// loses that data.
        /// </summary>
        public override void Down()
        {
            // Tables are dropped in the reverse of the order Up created them. With no foreign keys
            // between them, no drop depends on another, but the reversed order keeps Down a mirror
            // of Up.
            DropTable("dbo.FaultDefinitions");
            DropTable("dbo.UserEvents");
            DropTable("dbo.EventDefinitions");
            DropTable("dbo.DerivationFaults");
        }
    }
}
