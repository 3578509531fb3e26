namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class TransferListSettingRemovedFromDatabase
    {
        public override void Up()
        {
            Sql(@"
                  update settings.settingvalue 
                  set isdeleted = 1, lastmodified = getutcdate(), modifiedby = 'migration', [version] = [version] +1  
                  where id = 'ShowCompletePickedInTransferList'
            ");
        }
        
        public override void Down()
        {
        }
    }
}
