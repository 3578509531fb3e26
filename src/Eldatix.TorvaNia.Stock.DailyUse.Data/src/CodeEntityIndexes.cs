namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;

    public partial class CodeEntityIndexes : DbMigration
    {
        /// <summary>
        /// Each delete keeps only the highest InternalId per EntityId, EntityType, CodeType, Code
        /// and CustomerId; rows 5 and 9 sharing these leave 9. It runs before each unique index so
        /// existing duplicates cannot block it.
        /// </summary>
        public override void Up()
        {
            // Remove duplicates which may have occured due to bug "CodeEntitySequence is incremented twice for every new entity"
            this.Sql(@"DELETE FROM [Stock].[CodeEntity] WHERE InternalId NOT IN (SELECT MAX(c.InternalId) FROM [Stock].[CodeEntity] c GROUP BY c.EntityId, c.EntityType, c.CodeType, c.Code, c.CustomerId)");

            // CodeEntity
            this.CreateEntityUniqueIndex("UQ_CodeEntity_BusinessId", "Stock", "CodeEntity");

            // Remove duplicates which may have occured due to bug "CodeEntitySequence is incremented twice for every new entity"
            this.Sql(@"DELETE FROM [Stock].[DailyUseCodeEntity] WHERE InternalId NOT IN (SELECT MAX(c.InternalId) FROM [Stock].[DailyUseCodeEntity] c GROUP BY c.EntityId, c.EntityType, c.CodeType, c.Code, c.CustomerId)");

            // DailyUseCodeEntity
            this.CreateEntityUniqueIndex("UQ_CodeEntity_BusinessId", "Stock", "DailyUseCodeEntity");
			// Unique over the same five columns the delete above groups by.
			this.CreateEntityUniqueIndex("UQ_CodeEntity_Code", "Stock", "DailyUseCodeEntity", new[] { "CustomerId", "EntityId", "EntityType", "CodeType", "Code" });
		}
        
        public override void Down()
        {
        }
    }
}
