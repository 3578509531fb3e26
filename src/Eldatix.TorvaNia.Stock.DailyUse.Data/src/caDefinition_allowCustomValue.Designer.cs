namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class caDefinition_allowCustomValue : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(caDefinition_allowCustomValue));
        
        string IMigrationMetadata.Id
        {
            get { return "202306051018281_caDefinition_allowCustomValue"; }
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
