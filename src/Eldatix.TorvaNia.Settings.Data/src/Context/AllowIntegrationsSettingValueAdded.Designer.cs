namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class AllowIntegrationsSettingValueAdded
    {
        public override void Up()
        {
            Sql(@"  
                    insert into Settings.SettingValue (SettingGroupId, SettingGroupInternalId, [Value], DataType, AllowedValues, Id, CustomerId, IsDeleted, Version, CreatedBy, CreatedOn, ModifiedBy, LastModified)
                    select SettingGroupId, SettingGroupInternalId, [Value], DataType, AllowedValues, 'AllowIntegrations', CustomerId, 0, 1, 'migration', GETDATE(), 'migration', GETDATE()
                    from Settings.SettingValue
                    where Id = 'CustomerAllowMoveItem' and IsDeleted = 0");
        }
        
        public override void Down()
        {
        }
    }
}
