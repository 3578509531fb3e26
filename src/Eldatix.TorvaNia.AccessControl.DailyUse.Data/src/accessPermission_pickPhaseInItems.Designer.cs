namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data {
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class accessPermission_pickPhaseInItems : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(accessPermission_pickPhaseInItems));
        
        string IMigrationMetadata.Id {
            get { return "202311290848426_accessPermission_pickPhaseInItems"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
