namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class settings_MinPasswordLength : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(settings_MinPasswordLength));
        
        string IMigrationMetadata.Id
        {
            get { return "202009100844581_settings_MinPasswordLength"; }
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
