namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class AddedCustomerShortNameToCustomerSettingsView : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddedCustomerShortNameToCustomerSettingsView));
        
        string IMigrationMetadata.Id
        {
            get { return "201610051330276_AddedCustomerShortNameToCustomerSettingsView"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
