namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class DeviceInformation_HardwareInfo : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DeviceInformation_HardwareInfo));
        
        string IMigrationMetadata.Id
        {
            get { return "202411271614291_DeviceInformation_HardwareInfo"; }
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
