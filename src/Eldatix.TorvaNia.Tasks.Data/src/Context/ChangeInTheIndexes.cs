/*
 * Replaces the CLIX_TaskEntry index on Tasks.TaskEntry with a nonclustered index on customer, name
 * and status, after purging Status 2 entries whose results hold nothing worth keeping. Up runs raw
 * SQL in a fixed order: drop the old index, run every delete, then build the new index over the
 * reduced table. Down is empty, so a rollback leaves the deleted rows gone and the new index in
 * place.
 */
namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Tasks.Contracts;
    
    public partial class ChangeInTheIndexes : DbMigration
    {
        public override void Up()
        {
            // This runs first so the deletes below do not have to keep the old index up to date;
            // if no index of this name exists, SQL Server raises an error and the migration stops.
            Sql("DROP INDEX CLIX_TaskEntry ON [Tasks].[TaskEntry]");
            // Each delete matches one task name at Status 2 and only rows whose Result equals that
            // task's idle message exactly; rows of the same name with any other result are kept.
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'CheckScheduledERPReports' 
               AND [Result] = 'no report scheduled'");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'CheckScheduledReports' 
               AND [Result] = 'no report scheduled'");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'CheckScheduledScripts' 
               AND [Result] = 'no script scheduled'");
            // Both NULL and empty text are tested because in SQL a comparison of NULL with '' is
            // never true, so Result = '' alone would leave NULL rows behind.
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'CollectCriticalEventsTask' 
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'PurchaseOrderActive' 
               AND [Result] = 'no new active orders with B2B setting'");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'LatestPicks' 
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'LockSerializedItemInstanceTask' 
                AND ([Result] IS NULL OR [Result] = '')");
            // Only the exact text 'Scrapped: 0' matches; a row reporting any other count, such as
            // 'Scrapped: 3', stays.
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'AutoScrapSerializedItemInstanceTask' 
               AND [Result] = 'Scrapped: 0'");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'ItemNotification' 
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'MaterializeItemDeviceLevels' 
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'RawTransactionReportData' 
                AND ([Result] IS NULL OR [Result] = '')");
            // No Result filter here, so every Status 2 row with this name is removed whatever its
            // result.
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'RecalculateAccessControl'");
            // Rows of this task go only when Result is exactly 'ok'.
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'MaterializeCostAllocations' 
                AND [Result] = 'ok'");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'RecalculateItemStandardCost' 
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'SendEventsReport' 
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'ConsumptionEvolutionReportData'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'ConsumptionHistoryReportData'
                AND ([Result] IS NULL OR [Result] = '')");
            // Like RecalculateAccessControl above, this removes every Status 2 row with the name,
            // with no test on Result.
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'EnrichMaterializedData'");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'SupplierDeliveryPrecision'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'PurchaseLevelReportsData'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'StockLevelsReportData'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'StockValueEvolutionReportData'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'Top20ItemsPickedReportsData'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'Top20ItemsPurchasedReportsData'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'UsageLevelReportsData'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'StockTurnoverFinancialReportData'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'StockConsumptionEvolutionReportData'
                AND ([Result] IS NULL OR [Result] = '')");
            Sql(@"DELETE Tasks.TaskEntry 
                WHERE [Status] = 2 
                AND [Name] = 'CheckConsignmentInvoices' 
               AND [Result] = 'no invoices generation scheduled'");

            // Column names come from nameof on TaskEntry properties, so they track the property
            // names, which must match the database columns. Keying on customer, then name, then
            // status lets queries filtered by customer seek, and including Parameter lets them
            // read it without a lookup into the base row.
            Sql($@"CREATE NONCLUSTERED INDEX [IXR_TaskEntry_180221] ON [Tasks].[TaskEntry] ([{nameof(TaskEntry.CustomerId)}], [{nameof(TaskEntry.Name)}], [{nameof(TaskEntry.Status)}]) INCLUDE ([{nameof(TaskEntry.Parameter)}])");
        }
        
        /// <summary>
        /// The old index is not recreated and the deleted rows cannot be restored here.
        /// </summary>
        public override void Down()
        {
        }
    }
}
