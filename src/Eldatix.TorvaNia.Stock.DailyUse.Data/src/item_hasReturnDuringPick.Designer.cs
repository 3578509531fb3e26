namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class item_hasReturnDuringPick : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(item_hasReturnDuringPick));
        
        string IMigrationMetadata.Id
        {
            get { return "202409040638423_item_hasReturnDuringPick"; }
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
