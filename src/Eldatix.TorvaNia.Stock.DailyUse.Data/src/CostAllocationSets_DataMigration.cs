using System;
using System.CodeDom.Compiler;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class CostAllocationSets_DataMigration : DbMigration
    {
        public override void Up()
        {
            this.Sql(@"DECLARE @customers TABLE (id INT)
            INSERT INTO @customers
	            SELECT DISTINCT [CustomerId] FROM [Stock].[CostAllocationLevel]

            DECLARE @setid NVARCHAR(50)
            DECLARE @cid INT
            WHILE EXISTS (SELECT 1 FROM @customers)
            BEGIN
                 SELECT TOP 1 @cid = id FROM @customers 

	             SET @setid = 'Default.CostAllocationSet.1'
	             INSERT INTO [Stock].[CostAllocationSet] ([InternalId],[ExternalId],[Name],[Id],[CustomerId],[IsDeleted],[Version],[CreatedBy],[CreatedOn],[ModifiedBy],[LastModified])
		            VALUES (@cid, 'default', 'Default set', @setid, @cid, 0, 1, 'migration', GETDATE(), 'migration', GETDATE())

	            UPDATE [Stock].[CostAllocationLevel] SET [SetInternalId] = @cid, [SetId] = @setid
		            WHERE [CustomerId] = @cid

                 DELETE FROM @customers where id = @cid
            END

            -- update reference CALevel -> CASet as required

            DROP INDEX IX_SetInternalId ON [Stock].[CostAllocationLevel]
            ALTER TABLE [Stock].[CostAllocationLevel] NOCHECK CONSTRAINT [FK_Stock.CostAllocationLevel_Stock.CostAllocationSet_SetInternalId]

            ALTER TABLE [Stock].[CostAllocationLevel] ALTER COLUMN [SetId] NVARCHAR(50) NOT NULL;
            ALTER TABLE [Stock].[CostAllocationLevel] ALTER COLUMN [SetInternalId] INT NOT NULL;

            ALTER TABLE [Stock].[CostAllocationLevel] WITH CHECK CHECK CONSTRAINT [FK_Stock.CostAllocationLevel_Stock.CostAllocationSet_SetInternalId]
            CREATE NONCLUSTERED INDEX [IX_SetInternalId] ON [Stock].[CostAllocationLevel] (	[SetInternalId] ASC )
	            WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]");

            this.Sql(@"UPDATE t SET t.[CostAllocationSetId] = s.[Id]
                    FROM [Stock].[Stock] t JOIN [Stock].[CostAllocationSet] s ON s.[CustomerId] = t.[CustomerId] AND s.[ExternalId] = 'default'

                  UPDATE t SET t.[CostAllocationSetInternalId] = s.[InternalId]
                    FROM [Stock].[Stock] t JOIN [Stock].[CostAllocationSet] s ON s.[CustomerId] = t.[CustomerId] AND s.[ExternalId] = 'default'");

            this.Sql(@"UPDATE t SET t.[SetId] = s.[Id] 
                     FROM [Stock].[CostAllocationStructure] t JOIN [Stock].[CostAllocationSet] s ON s.[CustomerId] = t.[CustomerId] AND s.[ExternalId] = 'default';

                  ALTER TABLE [Stock].[CostAllocationStructure] ALTER COLUMN [SetId] NVARCHAR(50) NOT NULL;");
        }
        
        public override void Down()
        {
        }
    }
}
