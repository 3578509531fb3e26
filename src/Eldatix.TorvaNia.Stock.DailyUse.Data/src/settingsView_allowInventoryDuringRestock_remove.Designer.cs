namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class settingsView_allowInventoryDuringRestock_remove : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(settingsView_allowInventoryDuringRestock_remove));
        
        string IMigrationMetadata.Id
        {
            get { return "202309260816548_settingsView_allowInventoryDuringRestock_remove"; }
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
