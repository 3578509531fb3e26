namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public partial class itemAction_lineNumber : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(itemAction_lineNumber));
        
        string IMigrationMetadata.Id
        {
            get { return "202502041537060_itemAction_lineNumber"; }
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
