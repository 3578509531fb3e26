namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class NonUniqueServiceListsRemoved : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(NonUniqueServiceListsRemoved));

        string IMigrationMetadata.Id
        {
            get { return "201910141130309_NonUniqueServiceListsRemoved"; }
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
                update stock.ItemAction
                set IsDeleted = 1
                where IsDeleted = 0 
	                and ItemActionListInternalId in (
		                select InternalId
		                from stock.ItemActionList table1 
		                right join (
			                select DeviceId, VendorId, CustomerId
			                from stock.ItemActionList
			                where IsDeleted = 0
			                group by DeviceId, VendorId, CustomerId
			                having count(*) > 1
		                ) table2
		                on table1.DeviceId = table2.DeviceId
			                and table1.VendorId = table2.VendorId
			                and table1.CustomerId = table2.CustomerId
		                where table1.IsDeleted = 0
			                and table1.CreatedBy <> 'system')
            ");

            Sql(@"
                update stock.ItemActionList
                set IsDeleted = 1
                where IsDeleted = 0 
	                and InternalId in (
		                select InternalId
		                from stock.ItemActionList table1 
		                right join (
			                select DeviceId, VendorId, CustomerId
			                from stock.ItemActionList
			                where IsDeleted = 0
			                group by DeviceId, VendorId, CustomerId
			                having count(*) > 1
		                ) table2
		                on table1.DeviceId = table2.DeviceId
			                and table1.VendorId = table2.VendorId
			                and table1.CustomerId = table2.CustomerId
		                where table1.IsDeleted = 0
			                and table1.CreatedBy <> 'system')
            ");
        }

        public override void Down() {}
    }
}
