namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public partial class itemAction_targetDeliveryDate : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(itemAction_targetDeliveryDate));
        
        string IMigrationMetadata.Id
        {
            get { return "202501271056233_itemAction_targetDeliveryDate"; }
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
