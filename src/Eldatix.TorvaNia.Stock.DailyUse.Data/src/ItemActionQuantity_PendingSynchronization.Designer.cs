namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public partial class ItemActionQuantity_PendingSynchronization : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ItemActionQuantity_PendingSynchronization));
        
        string IMigrationMetadata.Id
        {
            get { return "202503180730210_ItemActionQuantity_PendingSynchronization"; }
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
