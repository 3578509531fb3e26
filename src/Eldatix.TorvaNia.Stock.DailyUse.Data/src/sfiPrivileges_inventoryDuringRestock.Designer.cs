namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class sfiPrivileges_inventoryDuringRestock : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(sfiPrivileges_inventoryDuringRestock));
        
        string IMigrationMetadata.Id
        {
            get { return "202309270722109_sfiPrivileges_inventoryDuringRestock"; }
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
