using System.CodeDom.Compiler;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class CostAllocationSets_ModelChanges : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CostAllocationSets_ModelChanges));

        string IMigrationMetadata.Id
        {
            get { return "202007061138375_CostAllocationSets_ModelChanges"; }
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
