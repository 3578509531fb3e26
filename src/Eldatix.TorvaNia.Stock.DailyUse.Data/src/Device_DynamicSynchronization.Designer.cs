namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class Device_DynamicSynchronization : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Device_DynamicSynchronization));
        
        string IMigrationMetadata.Id
        {
            get { return "202409210830329_Device_DynamicSynchronization"; }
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
