namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class userView_retryPolicy : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(userView_retryPolicy));
        
        string IMigrationMetadata.Id
        {
            get { return "202007080736203_userView_retryPolicy"; }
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
