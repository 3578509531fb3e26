namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class PickQuantityRemovedFromSettingsView : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PickQuantityRemovedFromSettingsView));
        
        string IMigrationMetadata.Id
        {
            get { return "201611030624582_PickQuantityRemovedFromSettingsView"; }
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
