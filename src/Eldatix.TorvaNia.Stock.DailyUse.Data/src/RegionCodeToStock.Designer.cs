namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class RegionCodeToStock : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RegionCodeToStock));
        
        string IMigrationMetadata.Id
        {
            get { return "202201091248321_RegionCodeToStock"; }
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
