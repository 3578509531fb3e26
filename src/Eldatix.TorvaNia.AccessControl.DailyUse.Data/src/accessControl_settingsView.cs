/*
 * Entity Framework migration that creates the AccessControl.SettingsView table on Up and drops it
 * on Down. Both directions build the same two dynamic-filter annotations, keyed on CustomerId and
 * IsDeleted, so removal names the same annotation set that creation attached. The primary key is
 * InternalId, while Id is a separate required column without a key.
 */
using System;
using System.Data.Entity.Migrations;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    public partial class accessControl_settingsView : DbMigration
    {
        public override void Up()
        {
            var CreateTableSettingsViewname = "AccessControl.SettingsView";
            
            // The keys name filters on CustomerId and IsDeleted; each value is a type name string
            // stored as table annotation metadata.
            var CreateTableSettingsViewannotations = new Dictionary<string, object>
          {
                { "DynamicFilter_SettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                { "DynamicFilter_SettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
          };
      
            // PasswordExpirationDays and MaxFailedLoginAttempts are nullable, so a row may leave
            // either limit unset. IsDeleted gets a database default of false.
            CreateTable(
                CreateTableSettingsViewname,
                c => new
                    {
                        InternalId = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false, defaultValue: false),
                        PasswordExpirationDays = c.Int(),
                        MaxFailedLoginAttempts = c.Int(),
                        Description = c.String(maxLength: 4000),
                        Name = c.String(nullable: false, maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        Id = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: CreateTableSettingsViewannotations)
                .PrimaryKey(t => t.InternalId);
            
        }
        
        public override void Down()
        {
            // Rebuilt with the same entries as in Up so the drop passes a matching annotation set.
            var CreateTableSettingsViewannotations = new Dictionary<string, object>
            {
                { "DynamicFilter_SettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                { "DynamicFilter_SettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
            };
            
            DropTable(
                "AccessControl.SettingsView",
                CreateTableSettingsViewannotations);
                
        }
    }
}
