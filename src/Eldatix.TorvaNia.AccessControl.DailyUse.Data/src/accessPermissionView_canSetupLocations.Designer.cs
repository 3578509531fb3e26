namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class accessPermissionView_canSetupLocations : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(accessPermissionView_canSetupLocations));
        
        string IMigrationMetadata.Id
        {
            get { return "202001021434039_accessPermissionView_canSetupLocations"; }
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
