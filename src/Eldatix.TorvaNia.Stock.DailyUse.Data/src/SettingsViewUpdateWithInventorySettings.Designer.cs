namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class SettingsViewUpdateWithInventorySettings : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SettingsViewUpdateWithInventorySettings));
        
        string IMigrationMetadata.Id
        {
            get { return "201611081417542_SettingsViewUpdateWithInventorySettings"; }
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
