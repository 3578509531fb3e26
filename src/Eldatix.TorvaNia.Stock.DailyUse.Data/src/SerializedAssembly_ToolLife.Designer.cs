namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class SerializedAssembly_ToolLife : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SerializedAssembly_ToolLife));
        
        string IMigrationMetadata.Id
        {
            get { return "202303140953082_SerializedAssembly_ToolLife"; }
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
