namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class NewsFeedOnAPAddedToSettingsView : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(NewsFeedOnAPAddedToSettingsView));
        
        string IMigrationMetadata.Id
        {
            get { return "201706211853487_NewsFeedOnAPAddedToSettingsView"; }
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
