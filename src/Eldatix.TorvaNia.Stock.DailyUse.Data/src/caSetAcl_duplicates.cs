/*
 * Soft-deletes duplicate active rows in Stock.CostAllocationSetAcl, so each Id, CustomerId and
 * SetId combination keeps only one row with IsDeleted = 0. The work runs as one SQL batch inside
 * the migration transaction. The migration Id sorts this step before caSetAcl_uniqueIndex, which
 * builds a unique index on the same table.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class caSetAcl_duplicates : DbMigration
    {
        public override void Up()
        {
            // Finds keys with more than one active row, then for each key flags the lowest
            // InternalId as deleted until one row remains, bumping Version and stamping
            // LastModified and ModifiedBy. For InternalIds 5, 8 and 9 on one key, rows 5 and 8 are
            // flagged and 9 survives.
            Sql(@"
                DECLARE @id nvarchar(150)
                DECLARE @customerId INT
                DECLARE @setId nvarchar(50)
                DECLARE @duplicates TABLE (id nvarchar(150), customerId INT, setId nvarchar(50))

                INSERT INTO @duplicates (id, customerId, setId)
	                SELECT [Id], [CustomerId], [SetId] FROM [Stock].[CostAllocationSetAcl] 
		                WHERE [IsDeleted] = 0
		                GROUP BY [Id], [CustomerId], [SetId]
		                HAVING COUNT([Id]) > 1

                DECLARE acl_cursor CURSOR FOR
	                SELECT id, customerId, setId FROM @duplicates
                OPEN acl_cursor FETCH NEXT FROM acl_cursor INTO @id, @customerId, @setId

                WHILE @@FETCH_STATUS = 0
                BEGIN
	                WHILE (SELECT COUNT([Id]) FROM [Stock].[CostAllocationSetAcl] WHERE [Id] = @id AND [CustomerId] = @customerId AND [SetId] = @setId AND [IsDeleted] = 0) > 1
	                BEGIN
		                UPDATE [Stock].[CostAllocationSetAcl] SET [IsDeleted] = 1, [Version] = [Version] + 1, [LastModified] = GETUTCDATE(), [ModifiedBy] = '[migration] ACL UQ index'
                            WHERE [InternalId] = (SELECT TOP(1) [InternalId] FROM [Stock].[CostAllocationSetAcl] WHERE [Id] = @id AND [CustomerId] = @customerId AND [SetId] = @setId AND [IsDeleted] = 0 ORDER BY [InternalId])

		                PRINT 'DELETING CaSetACL for customer ' + CAST(@customerId AS nvarchar(16)) + ', setID ' + @setId + ', aclID ' + @id
	                END
	
	                FETCH NEXT FROM acl_cursor INTO @id, @customerId, @setId
                END
                CLOSE acl_cursor
                DEALLOCATE acl_cursor
                PRINT 'CA set duplicates are cleared'" , suppressTransaction: false);
        }
        
        public override void Down()
        {
        }
    }
}
