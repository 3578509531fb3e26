using System;
using System.Linq;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using System.Threading;
using System.Collections.Concurrent;
using Eldatix.TorvaNia.Configuration;

namespace TorvaNia.Infrastructure.Logging
{
    internal class TableLogClient
    {
        private readonly CloudTableClient _client;

        internal TableLogClient()
        {
            // The connection string is parsed once per client; the listener keeps a single client.
            _client = CloudStorageAccount.Parse(LoggingSettings.Instance.TableLogsConnectionString).CreateCloudTableClient();
        }

        public void Insert(LogsTableEntity[] entities)
        {
            // Null or empty input writes nothing.
            if (entities == null || entities.Count() == 0)
            {
                return;
            }

            InsertByTimeStampGroups(entities);
        }

        /// <summary>
        /// Inserts the entities using table batch operation (=fastest method to store entities) by grouping them with timestamp.
        /// E.g. Entities are grouped by date, so entities from '2015-01-01' are stored to the table Logs20150101
        /// </summary>
        private void InsertByTimeStampGroups(LogsTableEntity[] entities)
        {
            // All Logs[YYYMMdd] tablename positions
            foreach (var timeGroup in entities.GroupBy(x => string.Format("{0:yyyyMMdd}", x.Timestamp)))
            {
                // One table per UTC day of the entity timestamps, named "Logs" plus yyyyMMdd.
                try
                {
                    var table = _client.GetTableReference(GetTableName(timeGroup.Key));
                    EnsureTableExists(table);

                    // Same tablename but hours differs for example 08:00 and 12:00
                    // That's why we have to order the results by partitionKey (=partition+hour) and group them by them
                    foreach (var partitionGroup in timeGroup.ToArray().GroupBy(x => x.PartitionKey))
                    {
                        // A table batch may hold only entities of one partition and at most 100
                        // operations, hence the grouping by partition key here and the chunking in
                        // ExecuteTableBatch.
                        var orderedEntities = partitionGroup.ToArray().OrderBy(x => x.Timestamp);
                        ExecuteTableBatch(orderedEntities, table);
                    }
                }
                catch (Exception ex)
                {
                    TableLogEventSource.Log.Failure(ex.ToString());
                    // Rethrown after logging, so later day groups in the same call are not
                    // written; the listener's error handling takes over.
                    throw;
                }
            }
        }

        /// <summary>
        /// Executes table batch with 100 entities per round until all given entities are written to table storage
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="table"></param>
        private void ExecuteTableBatch(IOrderedEnumerable<LogsTableEntity> entities, CloudTable table)
        {
            var op = new TableBatchOperation();
            foreach (var entity in entities)
            {
                op.Insert(entity);
                // For example, 250 entities go out as batches of 100, 100 and 50.
                if (op.Count >= 100)
                {
                    table.ExecuteBatch(op);
                    op.Clear();
                }
            }

            if (op.Count > 0)
            {
                table.ExecuteBatch(op);
            }
        }

        /// <summary>
        /// Gets the tablename 'Logs' + YYYMMdd from provided timeGroup. timeGroup is in the format of "yyyyMMdd".
        /// This method creates unique tablename for each date.
        /// Table storage tablename is automatically combined with prefix 'Logs' and 'YYYMMdd'
        /// </summary>
        private string GetTableName(string timeGroup)
        {
            if (string.IsNullOrWhiteSpace(timeGroup))
            {
                // An empty key falls back to the current UTC day.
                return "Logs" + DateTimeOffset.UtcNow.ToString("yyyyMMdd");
            }
            else
            {
                return "Logs" + timeGroup;
            }
        }

        /// <summary>
        /// Kept per client, and records only tables whose creation call succeeded.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _existingTablesCache = new ConcurrentDictionary<string, bool>();

        private void EnsureTableExists(CloudTable table)
        {
            bool isTableSet;
            if (_existingTablesCache.TryGetValue(table.Name, out isTableSet) && isTableSet == true)
            {
                return;
            }

            // Three attempts 1.5 seconds apart; the third failure is rethrown.
            int retyn = 3;
            while (retyn > 0)
            {
                try
                {
                    table.CreateIfNotExists();
                    _existingTablesCache.TryAdd(table.Name, true);
                    retyn = 0;
                }
                catch (Exception)
                {
                    Thread.Sleep(1500);
                    retyn--;
                    if(retyn == 0)
                    {
                        throw;
                    }
                }
            }
        }
    }
}
