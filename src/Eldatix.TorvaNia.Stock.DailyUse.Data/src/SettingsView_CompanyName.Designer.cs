namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class SettingsView_CompanyName : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SettingsView_CompanyName));
        
        string IMigrationMetadata.Id
        {
            get { return "202104261455202_SettingsView_CompanyName"; }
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
