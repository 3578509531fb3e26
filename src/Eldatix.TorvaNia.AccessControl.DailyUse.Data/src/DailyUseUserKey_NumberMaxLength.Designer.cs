namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data {
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public sealed partial class DailyUseUserKey_NumberMaxLength : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DailyUseUserKey_NumberMaxLength));
        
        string IMigrationMetadata.Id {
            get { return "202502260838209_DailyUseUserKey_NumberMaxLength"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
