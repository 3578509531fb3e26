namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class tasks_Progress : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(tasks_Progress));
        
        string IMigrationMetadata.Id
        {
            get { return "202010061140505_tasks_Progress"; }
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
