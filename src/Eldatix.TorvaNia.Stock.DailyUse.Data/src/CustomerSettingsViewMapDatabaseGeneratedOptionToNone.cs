/*
 * Turns off identity generation on InternalId, then re-keys each remaining row so that InternalId
 * equals its Id cast to int. Down restores identity on the column. The SQL steps in Up rely on the
 * table state left by the steps before them.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CustomerSettingsViewMapDatabaseGeneratedOptionToNone : DbMigration
    {
        public override void Up()
        {
            DropPrimaryKey("Stock.CustomerSettingsView");
            AlterColumn("Stock.CustomerSettingsView", "InternalId", c => c.Int(nullable: false, identity: false));
            AddPrimaryKey("Stock.CustomerSettingsView", "InternalId");
            // Keeps only the highest InternalId for each Id and CustomerId pair. For example, if
            // one pair has InternalIds 4 and 9, only 9 is left.
            Sql("delete from [Stock].[CustomerSettingsView] where InternalId not in (select max(c.InternalId) from [Stock].[CustomerSettingsView] c group by c.Id, c.CustomerId)");
            Sql("set identity_insert [Stock].[CustomerSettingsView] on");
            // Copies each row whose InternalId differs from Cast(Id as INT), using that cast value
            // as its new key.
            Sql(@"insert into  [Stock].[CustomerSettingsView]  (InternalId, MimeType, Content, Id, CustomerId, IsDeleted, [Version], CreatedBy, CreatedOn, ModifiedBy, LastModified, CustomerShortName) 
                                  select Cast(Id as INT) as InternalId, MimeType, Content, Id, CustomerId, IsDeleted, [Version], CreatedBy, CreatedOn, ModifiedBy, LastModified, CustomerShortName 
                                  from [Stock].[CustomerSettingsView] Where Cast(Id as INT) != InternalId");
            Sql("set identity_insert [Stock].[CustomerSettingsView] off");
            // Removes the original rows, which still have the old keys.
            Sql("delete from [Stock].[CustomerSettingsView] where Cast(Id as INT) != InternalId");
        }
        
        public override void Down()
        {
            DropPrimaryKey("Stock.CustomerSettingsView");
            AlterColumn("Stock.CustomerSettingsView", "InternalId", c => c.Int(nullable: false, identity: true));
            AddPrimaryKey("Stock.CustomerSettingsView", "InternalId");
        }
    }
}
