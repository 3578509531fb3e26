namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class DailyUseItemNotificationMigration
    {
        public override void Up()
        {
            var availableAllowedValues = "None|ItemExternalId|ItemName|Description|ItemType|PackageQuantity|OwnCategory|Vendor|Manufacturer|CustomField1|CustomField2|CustomField3";
            Sql(@"  insert into Settings.SettingValue
	                    (SettingGroupId, SettingGroupInternalId, [Value], DataType, AllowedValues, Id, CustomerId, IsDeleted, [Version], CreatedBy, CreatedOn, ModifiedBy, LastModified)
                    select SettingGroupId, SettingGroupInternalId, IIF([Value] = 'ItemId', 'ItemExternalId', 'ItemName'), DataType, '" + availableAllowedValues + @"', 'DailyUseItemIdentificationField1', CustomerId, IsDeleted, 1, 'system', GETDATE(), 'system', GETDATE()
                        from  Settings.SettingValue
                        where Id = 'ItemIdentification'");
        }
        
        public override void Down()
        {
        }
    }
}
