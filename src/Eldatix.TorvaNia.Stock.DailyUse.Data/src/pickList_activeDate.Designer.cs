namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class pickList_activeDate : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(pickList_activeDate));
        
        string IMigrationMetadata.Id
        {
            get { return "202411201335140_pickList_activeDate"; }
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
