namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class CommentOnPickReturn_ItemNotification : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CommentOnPickReturn_ItemNotification));
        
        public override void Up()
        {
            AddColumn("Stock.ItemNotification", "CommentOnPickReturnIsEmail", c => c.Boolean(nullable: false));
            AddColumn("Stock.ItemNotification", "CommentOnPickReturnIsNotification", c => c.Boolean(nullable: false));
            AddColumn("Stock.ItemNotification", "CommentOnPickReturnNotificationMessage", c => c.String(maxLength: 400));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemNotification", "CommentOnPickReturnNotificationMessage");
            DropColumn("Stock.ItemNotification", "CommentOnPickReturnIsNotification");
            DropColumn("Stock.ItemNotification", "CommentOnPickReturnIsEmail");
        }

        string IMigrationMetadata.Id
        {
            get { return "201804231217172_CommentOnPickReturn_ItemNotification"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
