namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class supplyPro_manufacturer_rename : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(supplyPro_manufacturer_rename));
        
        string IMigrationMetadata.Id
        {
            get { return "202110140837258_supplyPro_manufacturer_rename"; }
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
