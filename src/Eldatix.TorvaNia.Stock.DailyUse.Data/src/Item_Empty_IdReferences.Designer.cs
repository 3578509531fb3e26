namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class Item_Empty_IdReferences : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Item_Empty_IdReferences));
        
        string IMigrationMetadata.Id
        {
            get { return "202212150439210_Item_Empty_IdReferences"; }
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
