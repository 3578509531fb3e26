namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class settingsView_TimeZoneAdjustment : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(settingsView_TimeZoneAdjustment));
        
        string IMigrationMetadata.Id
        {
            get { return "202005141532564_settingsView_TimeZoneAdjustment"; }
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
