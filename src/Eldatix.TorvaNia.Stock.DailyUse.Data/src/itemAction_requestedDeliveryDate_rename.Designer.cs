namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public partial class itemAction_requestedDeliveryDate_rename : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(itemAction_requestedDeliveryDate_rename));
        
        string IMigrationMetadata.Id
        {
            get { return "202502241616362_itemAction_requestedDeliveryDate_rename"; }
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
