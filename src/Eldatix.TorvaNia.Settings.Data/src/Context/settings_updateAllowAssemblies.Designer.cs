namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class settings_updateAllowAssemblies
    {
        public override void Up()
        {
            Sql("INSERT INTO [Settings].[SettingValue] ([SettingGroupId],[SettingGroupInternalId],[Value],[DataType],[AllowedValues],[Id],[CustomerId],[IsDeleted],[Version],[CreatedBy],[CreatedOn],[ModifiedBy],[LastModified])\r\n" +
	                "\t                SELECT [SettingGroupId], [SettingGroupInternalId], [Value], [DataType], [AllowedValues], 'AllowAssemblies', [CustomerId], 0, 1, 'migration', GETDATE(), 'migration', GETDATE()\r\n" +
	                "\t                FROM [Settings].[SettingValue] WHERE [Id] = 'CustomerAllowMoveItem' AND [IsDeleted] = 0");
        }
        
        public override void Down()
        {
        }
    }
}
