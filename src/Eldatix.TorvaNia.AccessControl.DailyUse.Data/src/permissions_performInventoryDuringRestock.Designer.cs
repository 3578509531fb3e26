namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data {
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class permissions_performInventoryDuringRestock : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(permissions_performInventoryDuringRestock));
        
        string IMigrationMetadata.Id {
            get { return "202309261322487_permissions_performInventoryDuringRestock"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
