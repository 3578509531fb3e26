namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    public partial class PermissionsIndexes
    {
        public override void Up()
        {
            this.Sql(@"delete 
                from Settings.adminportalprivileges
                where internalid in (
	                select internalid
	                from Settings.adminportalprivileges t1
	                join (
		                select min(internalid) as m, id, customerid
		                from Settings.adminportalprivileges
		                group by id, customerid
		                having count(*) > 1
	                ) t2
	                on t1.InternalId <> t2.m and t1.id = t2.id and t1.customerid = t2.customerid)", false, null);
            this.CreateEntityUniqueIndex("UQ_Settings_AdminPortalPrivileges_BusinessId", "Settings", "AdminPortalPrivileges", null, true);
        }
        
        public override void Down()
        {
        }
    }
}
