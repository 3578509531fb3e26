namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class Item_SpecialHandling : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Item_SpecialHandling));
        
        string IMigrationMetadata.Id
        {
            get { return "202112061508021_Item_SpecialHandling"; }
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
