namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class itemAction_lineReference : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(itemAction_lineReference));
        
        string IMigrationMetadata.Id
        {
            get { return "202402141600224_itemAction_lineReference"; }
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
