using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class VendorManufacturerSettingsOnSfi : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(VendorManufacturerSettingsOnSfi));
        
        string IMigrationMetadata.Id
        {
            get { return "201712040650354_VendorManufacturerSettingsOnSfi"; }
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
