namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class RemoveCompletedTransferListItems : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RemoveCompletedTransferListItems));
        
        string IMigrationMetadata.Id
        {
            get { return "201911210743489_RemoveCompletedTransferListItems"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            Sql(@"
                  update ia
                  set ia.isdeleted = 1, ia.lastmodified = getutcdate(), ia.modifiedby = 'migration', ia.[version] = ia.[version] + 1
                  from stock.itemaction ia
	                join stock.itemactionlist ial
	                on ia.itemactionlistinternalid = ial.internalid
                  where ia.totalquantity <= ia.restockedquantity and ial.[type] = 5 and ia.isdeleted = 0
            ");
        }
        
        public override void Down()
        {
        }
    }
}
