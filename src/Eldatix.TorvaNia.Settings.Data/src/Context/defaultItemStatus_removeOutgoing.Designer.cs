namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class defaultItemStatus_removeOutgoing : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(defaultItemStatus_removeOutgoing));
        
        string IMigrationMetadata.Id
        {
            get { return "202309080815572_defaultItemStatus_removeOutgoing"; }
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
