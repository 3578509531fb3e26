namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class Item_ServiceCalibration_NumberOfTimesUsed : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Item_ServiceCalibration_NumberOfTimesUsed));
        
        string IMigrationMetadata.Id
        {
            get { return "202212070755582_Item_ServiceCalibration_NumberOfTimesUsed"; }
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
