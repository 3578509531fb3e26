namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data {
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class LegalDocumentAcceptance : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(LegalDocumentAcceptance));
        
        string IMigrationMetadata.Id {
            get { return "202412031118068_LegalDocumentAcceptance"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
