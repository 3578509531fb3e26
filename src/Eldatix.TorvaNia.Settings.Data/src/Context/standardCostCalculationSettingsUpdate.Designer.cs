namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class standardCostCalculationSettingsUpdate
    {
        public override void Up()
        {
            Sql("UPDATE [Settings].[SettingValue] SET [AllowedValues] = 'Never|Daily|Weekly|Monthly|Yearly' WHERE [SettingGroupId] = 'PurchaseSettings' AND [Id] = 'StandardCostRecalculation' AND [IsDeleted] = 0 AND CHARINDEX('Daily', [AllowedValues]) = 0", false, null);
        }
        
        public override void Down()
        {
        }
    }
}
