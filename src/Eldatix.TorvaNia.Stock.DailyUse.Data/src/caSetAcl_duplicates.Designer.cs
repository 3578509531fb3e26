namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class caSetAcl_duplicates : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(caSetAcl_duplicates));
        
        string IMigrationMetadata.Id
        {
            get { return "202012231150490_caSetAcl_duplicates"; }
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
