namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class apPrivileges_settingPrivileges : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(apPrivileges_settingPrivileges));
        
        string IMigrationMetadata.Id
        {
            get { return "202302101120455_apPrivileges_settingPrivileges"; }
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
