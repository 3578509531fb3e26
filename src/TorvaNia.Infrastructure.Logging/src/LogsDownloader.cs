/*
 * Reads stored log rows back from Azure table storage for a time window and a module. DownloadLogs
 * walks the window hour by hour, opens the per-day table for each hour, queries that module's
 * partition for the hour, and appends every returned row to one list.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Eldatix.TorvaNia.Configuration;

namespace TorvaNia.Infrastructure.Logging
{
    public class LogsDownloader
    {
        private static readonly string _tableBaseName = "Logs";

        public static List<LogsTableEntity> DownloadLogs(DateTimeOffset from, DateTimeOffset to, string module)
        {
            // Get start point and endpoint
            DateTimeOffset start = new DateTimeOffset(from.Year, from.Month, from.Day, from.Hour, 0, 0, from.Offset);
            // The window is widened to whole hours. For example, from 10:20 and to 12:10 give
            // start 10:00 and end 12:59:59, so the loop visits 10:00, 11:00 and 12:00.
            DateTimeOffset end = new DateTimeOffset(to.Year, to.Month, to.Day, to.Hour, 59, 59, to.Offset);

            var account = CloudStorageAccount.Parse(LoggingSettings.Instance.TableLogsConnectionString);
            var tableClient = account.CreateCloudTableClient();

            var list = new List<LogsTableEntity>();
            // The loop also stops once start passes the current UTC time, so hours in the future
            // are never queried.
            for (; start < end && start < DateTimeOffset.UtcNow; start = start.AddHours(1))
            {
                var baseTableName = _tableBaseName + start.ToString("yyyyMMdd");
                CloudTable table = tableClient.GetTableReference(baseTableName);
                // Only the first hour uses the caller's exact from value (10:20 in the example);
                // later hours start at the top of the hour. The upper bound is always the caller's
                // to.
                var query = BuildQuery(start < from ? from : start, to, module);



                // Query
                foreach (var item in table.ExecuteQuery(query))
                {
                    list.Add(item);
                }
            }

            return list;
        }

        private static TableQuery<LogsTableEntity> BuildQuery(DateTimeOffset from, DateTimeOffset to, string module)
        {
            string fromFilter = TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.GreaterThanOrEqual, ConvertDateTimeToRowKey(from));
            string toFilter = TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.LessThanOrEqual, ConvertDateTimeToRowKey(to));
            // The partition is the module plus the two-digit hour of from, so module "Api" at
            // 11:00 gives "Api-11".
            string partitionFilter = TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, $"{module}-{from:HH}");
            return new TableQuery<LogsTableEntity>().Where(TableQuery.CombineFilters(fromFilter, TableOperators.And, toFilter) + " and " + partitionFilter);
        }

        public static string ConvertDateTimeToRowKey(DateTimeOffset dateTime)
        {
            // Row keys are compared as strings, so the tick count is right-padded with spaces to
            // 55 characters.
            return dateTime.Ticks.ToString().PadRight(55);
        }

        public static DateTimeOffset ConvertRowKeyToDateTime(string rowKey)
        {
            // Takes the first 18 characters as a tick count and returns it with a zero offset.
            long ticks = long.Parse(rowKey.Substring(0, 18));
            return new DateTimeOffset(ticks, TimeSpan.Zero);
        }

    }
}
