namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class sfiPrivileges_pickPhaseInItems : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(sfiPrivileges_pickPhaseInItems));
        
        string IMigrationMetadata.Id
        {
            get { return "202311290851013_sfiPrivileges_pickPhaseInItems"; }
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
