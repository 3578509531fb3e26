namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class VersionCompatibility : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(VersionCompatibility));
        
        string IMigrationMetadata.Id
        {
            get { return "202203011110134_VersionCompatibility"; }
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
