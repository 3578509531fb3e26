namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class AddDailyToStandardCostRecalculationAllowedValues
    {
        public override void Up()
        {
            this.Sql(@"update Settings.SettingValue
set AllowedValues = 'Never|Daily|Weekly|Monthly|Yearly', Version = Version + 1, ModifiedBy = '[Manual] 107508', LastModified = GETUTCDATE()
where Id = 'StandardCostRecalculation' and AllowedValues = 'Never|Weekly|Monthly|Yearly'", false, null);
        }
        
        public override void Down()
        {
        }
    }
}
