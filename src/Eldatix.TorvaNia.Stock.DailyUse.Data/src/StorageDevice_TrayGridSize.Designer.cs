namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class StorageDevice_TrayGridSize : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(StorageDevice_TrayGridSize));
        
        string IMigrationMetadata.Id
        {
            get { return "202409181716506_StorageDevice_TrayGridSize"; }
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
