namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class inventory_transactionId_Type : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(inventory_transactionId_Type));
        
        string IMigrationMetadata.Id
        {
            get { return "202309120757113_inventory_transactionId_Type"; }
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
