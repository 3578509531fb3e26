namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class MinQuantityForDurableItemToNull : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MinQuantityForDurableItemToNull));
        
        string IMigrationMetadata.Id
        {
            get { return "201610200858099_MinQuantityForDurableItemToNull"; }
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
