namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class itemNotification_commentForRestock : DbMigration
    {
        public override void Up()
        {
            RenameColumn("Stock.ItemNotification", "CommentOnPickReturnIsEmail", "CommentOnPickReturnRestockIsEmail");
            RenameColumn("Stock.ItemNotification", "CommentOnPickReturnIsNotification", "CommentOnPickReturnRestockIsNotification");
            RenameColumn("Stock.ItemNotification", "CommentOnPickReturnNotificationMessage", "CommentOnPickReturnRestockNotificationMessage");
        }
        
        public override void Down()
        {
            RenameColumn("Stock.ItemNotification", "CommentOnPickReturnRestockIsEmail", "CommentOnPickReturnIsEmail");
            RenameColumn("Stock.ItemNotification", "CommentOnPickReturnRestockIsNotification", "CommentOnPickReturnIsNotification");
            RenameColumn("Stock.ItemNotification", "CommentOnPickReturnRestockNotificationMessage", "CommentOnPickReturnNotificationMessage");
        }
    }
}
