namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class Item_QuantityUnits : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Item_QuantityUnits));
        
        string IMigrationMetadata.Id
        {
            get { return "202112061039146_Item_QuantityUnits"; }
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
