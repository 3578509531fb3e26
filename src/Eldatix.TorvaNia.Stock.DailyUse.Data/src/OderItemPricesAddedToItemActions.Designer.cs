using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class OderItemPricesAddedToItemActions : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(OderItemPricesAddedToItemActions));
        
        string IMigrationMetadata.Id
        {
            get { return "201712041156310_OderItemPricesAddedToItemActions"; }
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
