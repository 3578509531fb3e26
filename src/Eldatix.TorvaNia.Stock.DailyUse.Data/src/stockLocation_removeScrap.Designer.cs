namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class stockLocation_removeScrap : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(stockLocation_removeScrap));
        
        string IMigrationMetadata.Id
        {
            get { return "201611101201380_stockLocation_removeScrap"; }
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
