namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class PickQuantitySettingsMovedToDeviceSettings : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PickQuantitySettingsMovedToDeviceSettings));
        
        string IMigrationMetadata.Id
        {
            get { return "201611030619357_PickQuantitySettingsMovedToDeviceSettings"; }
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
