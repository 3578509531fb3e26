namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class UserKey_NumberLength : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(UserKey_NumberLength));
        
        string IMigrationMetadata.Id
        {
            get { return "201805160825192_UserKey_NumberLength"; }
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
