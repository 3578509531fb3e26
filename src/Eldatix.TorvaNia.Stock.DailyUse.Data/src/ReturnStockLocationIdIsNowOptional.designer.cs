namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class ReturnStockLocationIdIsNowOptional : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ReturnStockLocationIdIsNowOptional));
        
        string IMigrationMetadata.Id
        {
            get { return "202001081039501_ReturnStockLocationIdIsNowOptional"; }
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
