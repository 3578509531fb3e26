namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class PickList_TargetDate_DeviceId : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PickList_TargetDate_DeviceId));
        
        string IMigrationMetadata.Id
        {
            get { return "202111040555366_PickList_TargetDate_DeviceId"; }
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
