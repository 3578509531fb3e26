namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                name: "DailyUseCounters",
                columns: c => new
                    {
                        OrganisationUnitId = c.Int(nullable: false),
                        PartNumber = c.String(nullable: false, maxLength: 50),
                        EquipmentId = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 100),
                        DailyUseValue = c.Int(nullable: false),
                        IsPartUpdated = c.Int(nullable: false),
                        IsEquipmentUpdated = c.String(nullable: false, maxLength: 150),
                        IsRegistered = c.Int(nullable: false),
                        OriginalDailyUse = c.Boolean(nullable: false),
                        OriginalDailyUseChangeDate = c.Int(nullable: false),
                        OriginalDailyUseUserId = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedUserId = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => new { t.OrganisationUnitId, t.PartNumber, t.EquipmentId });
            
            CreateTable(
                name: "DailyUseImports",
                columns: c => new
                    {
                        OrganisationUnitId = c.Int(nullable: false),
                        PartNumber = c.String(nullable: false, maxLength: 50),
                        Description = c.String(maxLength: 150),
                        IsPartUpdated = c.Boolean(nullable: false),
                        IsEquipmentUpdated = c.Boolean(nullable: false),
                        IsRegistered = c.Boolean(nullable: false),
                        PreviousDailyUse = c.Int(),
                        SuggestedDailyUse = c.Int(),
                        CurrentStock = c.Int(),
                        MinimumStock = c.Int(),
                        MaximumStock = c.Int(),
                        ReorderQuantity = c.Int(),
                        UnitOfMeasure = c.String(maxLength: 50),
                        EquipmentId = c.Int(nullable: false),
                        EquipmentName = c.String(maxLength: 50),
                        EquipmentCount = c.Int(),
                        DailyUseValue = c.Int(nullable: false),
                        OriginalDailyUse = c.Boolean(nullable: false),
                        OriginalDailyUseChangeDate = c.Int(nullable: false),
                        OriginalDailyUseUserId = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedUserId = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => new { t.OrganisationUnitId, t.PartNumber, t.EquipmentId });
            
            CreateTable(
                name: "DailyUseCounterHistories",
                columns: c => new
                    {
                        OrganisationUnitId = c.Int(nullable: false),
                        PartNumber = c.String(nullable: false, maxLength: 50),
                        EquipmentId = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 100),
                        DailyUseValue = c.Int(nullable: false),
                        IsPartUpdated = c.Int(nullable: false),
                        IsEquipmentUpdated = c.String(nullable: false, maxLength: 150),
                        IsRegistered = c.Int(nullable: false),
                        OriginalDailyUse = c.Boolean(nullable: false),
                        OriginalDailyUseChangeDate = c.Int(nullable: false),
                        OriginalDailyUseUserId = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedUserId = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => new { t.OrganisationUnitId, t.PartNumber, t.EquipmentId });
            
            CreateTable(
                name: "DailyUses",
                columns: c => new
                    {
                        EquipmentId = c.Int(nullable: false),
                        PartNumber = c.String(nullable: false, maxLength: 50),
                        Value = c.Int(nullable: false),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        CreatedUserId = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedUserId = c.String(nullable: false, maxLength: 50),
                        IsDeleted = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => new { t.EquipmentId, t.PartNumber });
            
        }
        
        public override void Down()
        {
            DropTable("DailyUses");
            DropTable("DailyUseCounterHistories");
            DropTable("DailyUseImports");
            DropTable("DailyUseCounters");
        }
    }
}
