/*
 * Clears the alternative-item link of each live item whose alternative is soft-deleted, nulling
 * both AlternativeItemId and AlternativeItemInternalId.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    public sealed partial class AlternativeItemReferencesCheck : DbMigration
    {
        public override void Up()
        {
            // Items with a NULL AlternativeItemInternalId fail the join and are left untouched.
            this.Sql(
@"UPDATE [Stock].[Item] SET [AlternativeItemId] = NULL, [AlternativeItemInternalId] = NULL WHERE [InternalId] IN( 
                     SELECT i.[InternalId] FROM [Stock].[Item] i JOIN [stock].[Item] ia ON ia.[InternalId] = i.[AlternativeItemInternalId] 
                     WHERE i.[IsDeleted] = 0 AND ia.[IsDeleted] = 1)");
        }
        
        public override void Down()
        {
        }
    }
}
