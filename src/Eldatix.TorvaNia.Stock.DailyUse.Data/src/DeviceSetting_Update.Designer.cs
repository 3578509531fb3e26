using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class DeviceSetting_Update : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AlterTableAnnotations(
                "Stock.DeviceSettings",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        Name = c.String(),
                        DeviceInternalId = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        FrameWaitTime = c.Int(),
                        Channel = c.Int(),
                        DefaultSecurityModeState = c.Boolean(nullable: false),
                        LimitedDisplayData = c.Boolean(nullable: false),
                        DefaultDataInterval = c.Int(nullable: false),
                        ShowStock = c.Boolean(nullable: false),
                        ShowPrices = c.Boolean(nullable: false),
                        AllowReturns = c.Boolean(),
                        ReturnTimeout = c.Int(),
                        LanguageCode = c.String(maxLength: 10),
                        MaxCountDataNotSending = c.Int(nullable: false),
                        RequireUserLogin = c.Boolean(nullable: false),
                        RequireJobNumber = c.Boolean(nullable: false),
                        RequireMachineNumber = c.Boolean(nullable: false),
                        RequireCostCenter = c.Boolean(),
                        AllowOverdraw = c.Boolean(nullable: false),
                        SoundEnabled = c.Boolean(nullable: false),
                        LightEnabled = c.Boolean(nullable: false),
                        LoginTimeout = c.Int(nullable: false),
                        ScreenTimeout = c.Int(nullable: false),
                        DoorOpenTimeout = c.Int(nullable: false),
                        SyncInterval = c.Int(nullable: false),
                        HeartbeatInterval = c.Int(nullable: false),
                        RetryCount = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        RetryInterval = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTimeOffset(nullable: false, precision: 7),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                        Version = c.Int(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    {
                        "DynamicFilter_DeviceSettings_CustomerId",
                        new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            AddColumn("Stock.DeviceSettings", "Id", c => c.String(nullable: false, maxLength: 50));
            AddColumn("Stock.DeviceSettings", "DeviceId", c => c.String());
            Sql("UPDATE [Stock].[DeviceSettings] SET [Id] = CONCAT('Stock.DeviceSettings', [InternalId]), [Version] = [Version] + 1, [LastModified] = GETUTCDATE()");
            Sql("\r\nUPDATE [Stock].[DeviceSettings]\r\nSET [DeviceId] = [d].[Id], [Version] = [ds].[Version] + 1, [LastModified] = GETUTCDATE()\r\nFROM [Stock].[DeviceSettings] AS ds\r\n\tINNER JOIN [Stock].[Device] AS d\r\n\tON [ds].[DeviceInternalId] = [d].[InternalId] AND [ds].[CustomerId] = [d].[CustomerId]");
        }
        
        public override void Down()
        {
            DropColumn("Stock.DeviceSettings", "DeviceId");
            DropColumn("Stock.DeviceSettings", "Id");
            AlterTableAnnotations(
                "Stock.DeviceSettings",
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        CustomerId = c.String(nullable: false, maxLength: 50),
                        Name = c.String(),
                        DeviceInternalId = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        FrameWaitTime = c.Int(),
                        Channel = c.Int(),
                        DefaultSecurityModeState = c.Boolean(nullable: false),
                        LimitedDisplayData = c.Boolean(nullable: false),
                        DefaultDataInterval = c.Int(nullable: false),
                        ShowStock = c.Boolean(nullable: false),
                        ShowPrices = c.Boolean(nullable: false),
                        AllowReturns = c.Boolean(),
                        ReturnTimeout = c.Int(),
                        LanguageCode = c.String(maxLength: 10),
                        MaxCountDataNotSending = c.Int(nullable: false),
                        RequireUserLogin = c.Boolean(nullable: false),
                        RequireJobNumber = c.Boolean(nullable: false),
                        RequireMachineNumber = c.Boolean(nullable: false),
                        RequireCostCenter = c.Boolean(),
                        AllowOverdraw = c.Boolean(nullable: false),
                        SoundEnabled = c.Boolean(nullable: false),
                        LightEnabled = c.Boolean(nullable: false),
                        LoginTimeout = c.Int(nullable: false),
                        ScreenTimeout = c.Int(nullable: false),
                        DoorOpenTimeout = c.Int(nullable: false),
                        SyncInterval = c.Int(nullable: false),
                        HeartbeatInterval = c.Int(nullable: false),
                        RetryCount = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        RetryInterval = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        Created = c.DateTimeOffset(nullable: false, precision: 7),
                        LastModifiedBy = c.String(nullable: false, maxLength: 50),
                        LastModified = c.DateTimeOffset(nullable: false, precision: 7),
                        Version = c.Int(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    {
                        "DynamicFilter_DeviceSettings_CustomerId",
                        new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null)
                    },
                });
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202211111148496_DeviceSetting_Update"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(DeviceSetting_Update));
    }
}
