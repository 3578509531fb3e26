namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class VendorIdInSettingsFix : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(VendorIdInSettingsFix));
        
        string IMigrationMetadata.Id
        {
            get { return "202003122106293_VendorIdInSettingsFix"; }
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
