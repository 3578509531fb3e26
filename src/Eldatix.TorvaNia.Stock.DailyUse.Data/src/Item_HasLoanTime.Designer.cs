namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class Item_HasLoanTime : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Item_HasLoanTime));
        
        string IMigrationMetadata.Id
        {
            get { return "202211101137378_Item_HasLoanTime"; }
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
