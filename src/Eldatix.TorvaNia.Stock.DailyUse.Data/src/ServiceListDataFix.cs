namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class ServiceListDataFix : DbMigration
    {
        public override void Up()
        {
            Sql(
            @"
                delete
                from Stock.ItemActionQuantity
                where InternalId in (
	                select InternalId
	                from Stock.ItemActionQuantity
	                where ItemActionId in (
		                select Id
		                from Stock.ItemAction
		                where TotalQuantity = 0 and SerialNumber is not null and IsDeleted = 0
	                )
                )
            ");

            Sql(
            @"
                delete 
                from Stock.DailyUseItemAction
                where InternalId in (
                    select InternalId
                    from Stock.DailyUseItemAction
	                where Id in (
		                select Id
		                from Stock.ItemAction
		                where TotalQuantity = 0 and SerialNumber is not null and IsDeleted = 0
	                )
                )
            ");

            Sql(
            @"
                delete
                from Stock.ItemAction
                where InternalId in (
	                select InternalId
	                from Stock.ItemAction
	                where TotalQuantity = 0 and SerialNumber is not null and IsDeleted = 0
                )
            ");

            Sql(
            $@"
                delete 
                from Stock.ItemActionList
                where InternalId in (
	                select sl.InternalId
	                from stock.ItemActionList sl
	                left join Stock.ItemAction sli 
		                on sli.ItemActionListInternalId = sl.InternalId
	                where (sli.IsDeleted = 0 or sli.IsDeleted is null) and (not sl.Id like 'Stock.ServiceList%') and (sl.Type = {3})
	                group by sl.InternalId, sl.Id, sl.CustomerId
	                having sum(sli.TotalQuantity) = 0 or sum(sli.TotalQuantity) is null
                )
            ");
        }
        
        public override void Down()
        {
        }
    }
}
