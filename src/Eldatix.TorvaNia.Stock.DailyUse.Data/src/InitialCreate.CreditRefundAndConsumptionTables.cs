using System;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.CodeDom.Compiler;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "dbo.DailyUseCreditAndRefund",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PlantCode = c.String(nullable: false, maxLength: 50),
                        ArticleId = c.Int(nullable: false),
                        Status = c.Byte(nullable: false),
                        BusinessPartner = c.String(nullable: false, maxLength: 50),
                        ArticleNumber = c.String(nullable: false, maxLength: 100),
                        IsCreditProcessing = c.Boolean(nullable: false),
                        UserId = c.String(maxLength: 50),
                        UserName = c.String(maxLength: 100),
                        Comment = c.String(maxLength: 400),
                        TransactionType = c.String(nullable: false, maxLength: 50),
                        Qty = c.Int(nullable: false),
                        IsSkipProcessing = c.Boolean(nullable: false),
                        CreditProcessingQty = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.DailyUsePendingConsumption",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PlantCode = c.String(nullable: false, maxLength: 50),
                        UserId = c.String(maxLength: 50),
                        BusinessPartner = c.String(nullable: false, maxLength: 50),
                        JustificationPlease = c.String(nullable: false, maxLength: 50),
                        ArticleId = c.Int(nullable: false),
                        Comment = c.String(),
                        ErrorMessage = c.String(),
                        TransactionType = c.String(nullable: false, maxLength: 50),
                        IssuedQty = c.Int(nullable: false),
                        IsSkipProcessing = c.Boolean(nullable: false),
                        DeliveryQty = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Payload = c.String(),
                        CorrelationId = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.DailyUseIgnoreAndSuppression",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PlantCode = c.String(nullable: false, maxLength: 50),
                        ArticleId = c.Int(nullable: false),
                        Status = c.Byte(nullable: false),
                        BusinessPartner = c.String(nullable: false, maxLength: 50),
                        ArticleNumber = c.String(nullable: false, maxLength: 100),
                        Checkout = c.Boolean(nullable: false),
                        UserId = c.String(maxLength: 50),
                        UserName = c.String(maxLength: 100),
                        Comment = c.String(maxLength: 400),
                        TransactionType = c.String(nullable: false, maxLength: 50),
                        Qty = c.Int(nullable: false),
                        Suppression = c.Boolean(nullable: false),
                        SuppressionQty = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.ArticleId, name: "IX_DailyUseIgnoreAndSuppressionArticleIds");
        }
        
        public override void Down()
        {
            DropIndex("dbo.DailyUseIgnoreAndSuppression", "IX_DailyUseIgnoreAndSuppressionArticleIds");
            DropTable("dbo.DailyUseIgnoreAndSuppression");
            DropTable("dbo.DailyUsePendingConsumption");
            DropTable("dbo.DailyUseCreditAndRefund");
        }
    }
}
