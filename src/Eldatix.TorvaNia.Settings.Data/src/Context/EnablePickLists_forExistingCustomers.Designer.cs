namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class EnablePickLists_forExistingCustomers
    {
        public override void Up()
        {
            Sql("INSERT INTO [Settings].[SettingValue] ([SettingGroupId], [SettingGroupInternalId], [Value], [DataType], [AllowedValues], [Id], [CustomerId], [IsDeleted], [Version], [CreatedBy], [CreatedOn], [ModifiedBy], [LastModified])\r\n" +
                    "                    SELECT [SettingGroupId], [SettingGroupInternalId], [Value], [DataType], [AllowedValues], 'EnablePickLists', [CustomerId], 0, 1, 'migration', GETDATE(), 'migration', GETDATE()\r\n" +
                    "                    FROM [Settings].[SettingValue] src\r\n" +
                    "                    WHERE [Id] = 'AllowAssemblies' AND [IsDeleted] = 0\r\n" +
                    "                        AND NOT EXISTS (SELECT [Id] FROM [Settings].[SettingValue] WHERE [CustomerId] = src.[CustomerId] AND [Id] = 'EnablePickLists')");
        }
        
        public override void Down()
        {
        }
    }
}
