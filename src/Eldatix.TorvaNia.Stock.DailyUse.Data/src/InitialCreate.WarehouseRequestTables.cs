namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class InitialCreate : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "D.WarehouseRequest",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 50),
                        Cost = c.Decimal(nullable: false, precision: 18, scale: 2),
                        ExchangeDate = c.DateTimeOffset(precision: 7),
                        DeliveryDate = c.DateTimeOffset(precision: 7),
                        FactoryId = c.Int(nullable: false),
                        Currency = c.String(nullable: false, maxLength: 50),
                        ProductId = c.Int(nullable: false),
                        ProductDescription = c.String(maxLength: 50),
                        OperationId = c.Int(),
                        MESOrderNumber = c.String(nullable: false, maxLength: 50),
                        Quantity = c.Int(nullable: false),
                        IsSuccessful = c.Boolean(nullable: false),
                        SchemaVersion = c.Int(nullable: false),
                        Reason = c.String(nullable: false, maxLength: 50),
                        CreationOn = c.DateTimeOffset(nullable: false, precision: 7),
                        MESSourceSystem = c.String(nullable: false, maxLength: 50),
                        MESTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "D.WarehouseRequestEvent",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 100),
                        WarehouseRequestId = c.Int(),
                        FactoryId = c.Int(nullable: false),
                        ProductDescription = c.String(maxLength: 50),
                        Attribute1 = c.String(maxLength: 10),
                        Attribute2 = c.String(maxLength: 10),
                        Attribute3 = c.String(maxLength: 10),
                        Attribute4 = c.String(maxLength: 10),
                        Attribute5 = c.String(maxLength: 10),
                        Attribute6 = c.String(maxLength: 10),
                        OperationId = c.Int(),
                        MachineId = c.Int(),
                        ToolId = c.Int(),
                        MESOrderNumber = c.String(maxLength: 50),
                        ProductId = c.Int(nullable: false),
                        Currency = c.String(nullable: false, maxLength: 50),
                        Quantity = c.Int(nullable: false),
                        IsSuccessful = c.Boolean(nullable: false),
                        SchemaVersion = c.Int(nullable: false),
                        Reason = c.String(nullable: false, maxLength: 50),
                        CreationOn = c.DateTimeOffset(nullable: false, precision: 7),
                        MESSourceSystem = c.String(nullable: false, maxLength: 50),
                        MESTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "D.WarehouseRequestItem",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        Code = c.String(nullable: false, maxLength: 50),
                        WarehouseRequestId = c.Int(nullable: false),
                        ProductCode = c.String(nullable: false, maxLength: 100),
                        ProductId = c.Int(nullable: false),
                        FactoryId = c.Int(nullable: false),
                        ProductDescription = c.String(nullable: false, maxLength: 150),
                        Quantity = c.Int(nullable: false),
                        IsSuccessful = c.Boolean(nullable: false),
                        SchemaVersion = c.Int(nullable: false),
                        Reason = c.String(nullable: false, maxLength: 50),
                        CreationOn = c.DateTimeOffset(nullable: false, precision: 7),
                        MESSourceSystem = c.String(nullable: false, maxLength: 50),
                        MESTimestamp = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("D.WarehouseRequestItem");
            DropTable("D.WarehouseRequestEvent");
            DropTable("D.WarehouseRequest");
        }
    }
}
