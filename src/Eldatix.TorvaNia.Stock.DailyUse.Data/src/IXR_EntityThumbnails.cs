/*
 * Adds a nonclustered index on the entity thumbnail table, keyed by entity id, entity type,
 * customer and deletion flag.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class IXR_EntityThumbnails : DbMigration
    {
        public override void Up()
        {
            this.Sql(@"
                    CREATE NONCLUSTERED INDEX [IXR__EntityThumbnail_IdType]
                    ON [Stock].[EntityThumbnail] ([EntityId],[EntityType],[CustomerId],[IsDeleted])
            ");
        }
        
        /// <summary>
        /// Down leaves the index in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
