using System.CodeDom.Compiler;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class sfi_cleanDuplicatedACLs : DbMigration
    {
        public override void Up()
        {
            this.Sql(
                @"  update stock.deviceacl
					set IsDeleted = 1, ModifiedBy = 'ips-lru-migration-acl'
                    where IsDeleted = 0 
					and id in (
	                    select id
	                    from stock.deviceacl
	                    where IsDeleted = 0
	                    group by id, customerid
	                    having count(*) > 1)
                    and internalid not in (
	                    select max(internalid) 
						from stock.deviceacl
						where IsDeleted = 0 and id in (
							select id
							from stock.deviceacl
							where IsDeleted = 0
							group by id, customerid
							having count(*) > 1)
						group by id, customerid)");
            
            this.Sql(
                @"  update stock.CostAllocationDefinitionAcl
					set IsDeleted = 1, ModifiedBy = 'ips-lru-migration-acl'
                    where IsDeleted = 0 
					and id in (
	                    select id
	                    from stock.CostAllocationDefinitionAcl
	                    where IsDeleted = 0
	                    group by id, customerid
	                    having count(*) > 1)
                    and internalid not in (
	                    select max(internalid) 
						from stock.CostAllocationDefinitionAcl
						where IsDeleted = 0 and id in (
							select id
							from stock.CostAllocationDefinitionAcl
							where IsDeleted = 0
							group by id, customerid
							having count(*) > 1)
						group by id, customerid)");

            this.Sql(
                @"  update stock.CostAllocationInstanceAcl
					set IsDeleted = 1, ModifiedBy = 'ips-lru-migration-acl'
                    where IsDeleted = 0 
					and id in (
	                    select id
	                    from stock.CostAllocationInstanceAcl
	                    where IsDeleted = 0
	                    group by id, customerid
	                    having count(*) > 1)
                    and internalid not in (
	                    select max(internalid) 
						from stock.CostAllocationInstanceAcl
						where IsDeleted = 0 and id in (
							select id
							from stock.CostAllocationInstanceAcl
							where IsDeleted = 0
							group by id, customerid
							having count(*) > 1)
						group by id, customerid)");

            this.Sql(
                @"  update stock.CostAllocationLevelAcl
					set IsDeleted = 1, ModifiedBy = 'ips-lru-migration-acl'
                    where IsDeleted = 0 
					and id in (
	                    select id
	                    from stock.CostAllocationLevelAcl
	                    where IsDeleted = 0
	                    group by id, customerid
	                    having count(*) > 1)
                    and internalid not in (
	                    select max(internalid) 
						from stock.CostAllocationLevelAcl
						where IsDeleted = 0 and id in (
							select id
							from stock.CostAllocationLevelAcl
							where IsDeleted = 0
							group by id, customerid
							having count(*) > 1)
						group by id, customerid)");

            this.Sql(
                @"  update stock.CostAllocationSetAcl
					set IsDeleted = 1, ModifiedBy = 'ips-lru-migration-acl'
                    where IsDeleted = 0 
					and id in (
	                    select id
	                    from stock.CostAllocationSetAcl
	                    where IsDeleted = 0
	                    group by id, customerid
	                    having count(*) > 1)
                    and internalid not in (
	                    select max(internalid) 
						from stock.CostAllocationSetAcl
						where IsDeleted = 0 and id in (
							select id
							from stock.CostAllocationSetAcl
							where IsDeleted = 0
							group by id, customerid
							having count(*) > 1)
						group by id, customerid)");

            this.Sql(
                @"  update stock.itemacl
					set IsDeleted = 1, ModifiedBy = 'ips-lru-migration-acl'
                    where IsDeleted = 0 
					and id in (
	                    select id
	                    from stock.itemacl
	                    where IsDeleted = 0
	                    group by id, customerid
	                    having count(*) > 1)
                    and internalid not in (
	                    select max(internalid) 
						from stock.itemacl
						where IsDeleted = 0 and id in (
							select id
							from stock.itemacl
							where IsDeleted = 0
							group by id, customerid
							having count(*) > 1)
						group by id, customerid)");

            this.Sql(
                @"  update stock.ItemActionListAcl
					set IsDeleted = 1, ModifiedBy = 'ips-lru-migration-acl'
                    where IsDeleted = 0 
					and id in (
	                    select id
	                    from stock.ItemActionListAcl
	                    where IsDeleted = 0
	                    group by id, customerid
	                    having count(*) > 1)
                    and internalid not in (
	                    select max(internalid) 
						from stock.ItemActionListAcl
						where IsDeleted = 0 and id in (
							select id
							from stock.ItemActionListAcl
							where IsDeleted = 0
							group by id, customerid
							having count(*) > 1)
						group by id, customerid)");

            this.Sql(
                @"  update stock.StockAcl
 					set IsDeleted = 1, ModifiedBy = 'ips-lru-migration-acl'
                    where IsDeleted = 0 
					and id in (
	                    select id
	                    from stock.StockAcl
	                    where IsDeleted = 0
	                    group by id, customerid
	                    having count(*) > 1)
                    and internalid not in (
	                    select max(internalid) 
						from stock.StockAcl
						where IsDeleted = 0 and id in (
							select id
							from stock.StockAcl
							where IsDeleted = 0
							group by id, customerid
							having count(*) > 1)
						group by id, customerid)");

            this.Sql(
                @"  update stock.StorageDeviceAcl
					set IsDeleted = 1, ModifiedBy = 'ips-lru-migration-acl'
                    where IsDeleted = 0 
					and id in (
	                    select id
	                    from stock.StorageDeviceAcl
	                    where IsDeleted = 0
	                    group by id, customerid
	                    having count(*) > 1)
                    and internalid not in (
	                    select max(internalid) 
						from stock.StorageDeviceAcl
						where IsDeleted = 0 and id in (
							select id
							from stock.StorageDeviceAcl
							where IsDeleted = 0
							group by id, customerid
							having count(*) > 1)
						group by id, customerid)");

            this.CreateEntityUniqueIndex("IX_DeviceAcl_BusinessId", "Stock", "DeviceAcl", null, true);
            this.CreateEntityUniqueIndex("IX_CADefinitionAcl_BusinessId", "Stock", "CostAllocationDefinitionAcl", null, true);
            this.CreateEntityUniqueIndex("IX_CAInstanceAcl_BusinessId", "Stock", "CostAllocationInstanceAcl", null, true);
            this.CreateEntityUniqueIndex("IX_CALevelAcl_BusinessId", "Stock", "CostAllocationLevelAcl", null, true);
            this.CreateEntityUniqueIndex("IX_CASetAcl_BusinessId", "Stock", "CostAllocationSetAcl", null, true);
            this.CreateEntityUniqueIndex("IX_ItemAcl_BusinessId", "Stock", "ItemAcl", null, true);
            this.CreateEntityUniqueIndex("IX_ItemActionListAcl_BusinessId", "Stock", "ItemActionListAcl", null, true);
            this.CreateEntityUniqueIndex("IX_StockAcl_BusinessId", "Stock", "StockAcl", null, true);
            this.CreateEntityUniqueIndex("IX_StorageDeviceAcl_BusinessId", "Stock", "StorageDeviceAcl", null, true);
        }
        
        public override void Down()
        {
        }
    }
}
