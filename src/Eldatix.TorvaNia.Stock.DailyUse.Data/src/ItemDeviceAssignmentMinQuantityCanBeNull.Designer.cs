namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class ItemDeviceAssignmentMinQuantityCanBeNull : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ItemDeviceAssignmentMinQuantityCanBeNull));
        
        string IMigrationMetadata.Id
        {
            get { return "201610190800376_ItemDeviceAssignmentMinQuantityCanBeNull"; }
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
