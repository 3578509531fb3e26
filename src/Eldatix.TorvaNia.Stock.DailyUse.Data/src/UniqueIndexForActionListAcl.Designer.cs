namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Linq;
    using System.Resources;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class UniqueIndexForActionListAcl : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(UniqueIndexForActionListAcl));
        
        public override void Up()
        {
            Sql(
                    @"  delete from [Stock].[ItemActionListAcl]
                    where IsDeleted = 0 and InternalId not in (
	                    select max(InternalId)
	                    from [Stock].[ItemActionListAcl]
	                    where IsDeleted = 0
	                    group by Id, CustomerId
                    );");
            this.CreateEntityUniqueIndex(name: "UQ_ItemActionListAcl_BusinessId", schemaName: "Stock", tableName: "ItemActionListAcl", ignoreDeletedEntities: true);
        }
        
        public override void Down()
        {
        }

        string IMigrationMetadata.Id
        {
            get { return "201803190519038_UniqueIndexForActionListAcl"; }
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
