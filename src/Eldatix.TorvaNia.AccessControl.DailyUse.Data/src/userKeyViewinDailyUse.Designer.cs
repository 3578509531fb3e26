using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class userKeyViewinDailyUse : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(userKeyViewinDailyUse));
        
        string IMigrationMetadata.Id
        {
            get { return "201610251337472_userKeyView-in-DailyUse"; }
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
