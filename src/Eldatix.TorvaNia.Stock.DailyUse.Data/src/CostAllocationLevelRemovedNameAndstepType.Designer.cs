namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class CostAllocationLevelRemovedNameAndstepType : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(CostAllocationLevelRemovedNameAndstepType));
        
        string IMigrationMetadata.Id
        {
            get { return "201704121409165_CostAllocationLevelRemovedNameAndstepType"; }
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
