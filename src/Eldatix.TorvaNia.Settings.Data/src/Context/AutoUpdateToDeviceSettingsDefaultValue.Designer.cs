namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class AutoUpdateToDeviceSettingsDefaultValue
    {
        public override void Up()
        {
            Sql("update [Settings].[SettingValue] SET [Value] = 'False' where [SettingGroupId] = 'DeviceDefaultValues' and [Id] = 'SFIAutoUpdate'");
        }
        
        public override void Down()
        {
        }
    }
}
