namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data {
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public sealed partial class SettingView_CanUseFingerprintReader : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SettingView_CanUseFingerprintReader));
        
        string IMigrationMetadata.Id {
            get { return "202505140832155_SettingView_CanUseFingerprintReader"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
