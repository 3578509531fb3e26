namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class showNewsFeed_updateForCloudDevices
    {
        public override void Up()
        {
            Sql(@"
                UPDATE [Settings].[SettingValue] SET [Value] = ISNULL((SELECT TOP(1) sv.[Value] FROM [Settings].[SettingValue] sv WHERE sv.[CustomerId] = [SettingValue].[CustomerId] AND [Id] = 'NewsFeedForAP' AND [SettingGroupId] = 'GeneralSettings'), 'True')
	                WHERE [Id] = 'CloudDeviceShowNewsfeed' AND [SettingGroupId] = 'CloudDeviceSettings'
            ");
        }
        
        public override void Down()
        {
        }
    }
}
