namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class DeviceSettings_ShowCategoryFilter : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DeviceSettings_ShowCategoryFilter));
        
        string IMigrationMetadata.Id
        {
            get { return "202308110325100_DeviceSettings_ShowCategoryFilter"; }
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
