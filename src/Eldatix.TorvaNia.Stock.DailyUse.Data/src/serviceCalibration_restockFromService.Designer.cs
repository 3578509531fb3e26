namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class serviceCalibration_restockFromService : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(serviceCalibration_restockFromService));
        
        string IMigrationMetadata.Id
        {
            get { return "202406241335026_serviceCalibration_restockFromService"; }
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
