using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.Domain.Services.RateLimiting;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Infrastructure.Storage.Queue;
using Eldatix.TorvaNia.Infrastructure.Storage.Table;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using TorvaNia.Infrastructure.Logging;
using TestSupport;
using Xunit;

namespace TorvaNia.Foundation.Tests
{
    public class StoredSetting
    {
        public string Value { get; set; }

        public int Count { get; set; }
    }

    public class AzureStorageTests : IClassFixture<Azurite>
    {
        private readonly Azurite _azurite;

        public AzureStorageTests(Azurite azurite)
        {
            _azurite = azurite;
        }

        [Fact]
        public void TableAndQueueClientsWorkAgainstAzureStorage()
        {
            ITableClient table = new TableClient(new TableClientOptions { ConnectionString = _azurite.ConnectionString, TableName = "settings" });
            table.InsertAsync("c7", "theme", new StoredSetting { Value = "dark", Count = 1 }).Wait();
            table.InsertOrReplaceAsync("c7", "lang", new StoredSetting { Value = "de", Count = 2 }).Wait();

            Assert.Equal("dark", table.GetAsync<StoredSetting>("c7", "theme").Result.Value);
            Assert.Equal(new[] { "dark", "de" }, table.GetAllAsync<StoredSetting>().Result.Select(x => x.Value).OrderBy(x => x).ToArray());
            table.DeleteAsync("c7", "theme").Wait();
            Assert.Single(table.GetAllAsync<StoredSetting>().Result);

            // A row written with a null property reads back with that property null.
            table.InsertAsync("c7", "empty", new StoredSetting { Value = null, Count = 3 }).Wait();
            var empty = table.GetAsync<StoredSetting>("c7", "empty").Result;
            Assert.Null(empty.Value);
            Assert.Equal(3, empty.Count);

            var builder = new ContainerBuilder();
            builder.RegisterModule(new AzureQueueModule(_azurite.ConnectionString));
            using (var container = builder.Build())
            {
                var queue = container.Resolve<IQueueClient>().GetQueue("Jobs", TimeSpan.FromSeconds(30));
                queue.Enqueue("first");
                queue.Enqueue("second");

                var messages = queue.DequeueMany(10);
                Assert.Equal(new[] { "first", "second" }, messages.Select(x => (string)x).ToArray());
                foreach (var message in messages)
                {
                    queue.Remove(message);
                }
                Assert.Empty(queue.DequeueMany(10));
            }
        }

        public class RateLimitRow
        {
            public DateTime LastRequestUtc { get; set; }
        }

        /// <summary>
        /// Passes every call to the table; right after the first read it stores a request of its
        /// own, as a concurrent caller with the same key would.
        /// </summary>
        private sealed class RacingTableClient : ITableClient
        {
            private readonly ITableClient _inner;
            private bool _raced;

            public RacingTableClient(ITableClient inner) => _inner = inner;

            public async Task<T> GetAsync<T>(string table, string partitionKey, string rowKey) where T : new()
            {
                var entity = await _inner.GetAsync<T>(table, partitionKey, rowKey);
                if (!_raced)
                {
                    _raced = true;
                    await _inner.InsertOrReplaceAsync(table, partitionKey, rowKey, new RateLimitRow { LastRequestUtc = DateTime.UtcNow });
                }
                return entity;
            }

            public Task<IEnumerable<T>> GetAllAsync<T>(string table) where T : new() => _inner.GetAllAsync<T>(table);
            public Task InsertAsync<T>(string table, string partitionKey, string rowKey, T entity) => _inner.InsertAsync(table, partitionKey, rowKey, entity);
            public Task InsertOrReplaceAsync<T>(string table, string partitionKey, string rowKey, T entity) => _inner.InsertOrReplaceAsync(table, partitionKey, rowKey, entity);
            public Task ReplaceAsync<T>(string table, string partitionKey, string rowKey, T entity, string eTag) => _inner.ReplaceAsync(table, partitionKey, rowKey, entity, eTag);
            public Task InsertOrMergeAsync<T>(string table, string partitionKey, string rowKey, T entity) => _inner.InsertOrMergeAsync(table, partitionKey, rowKey, entity);
            public Task DeleteAsync(string table, string partitionKey, string rowKey) => _inner.DeleteAsync(table, partitionKey, rowKey);
            public Task<IEnumerable<T>> GetAllAsync<T>() where T : new() => _inner.GetAllAsync<T>();
            public Task<T> GetAsync<T>(string partitionKey, string rowKey) where T : new() => _inner.GetAsync<T>(partitionKey, rowKey);
            public Task InsertAsync<T>(string partitionKey, string rowKey, T entity) => _inner.InsertAsync(partitionKey, rowKey, entity);
            public Task InsertOrReplaceAsync<T>(string partitionKey, string rowKey, T entity) => _inner.InsertOrReplaceAsync(partitionKey, rowKey, entity);
            public Task InsertOrMergeAsync<T>(string partitionKey, string rowKey, T entity) => _inner.InsertOrMergeAsync(partitionKey, rowKey, entity);
            public Task DeleteAsync(string partitionKey, string rowKey) => _inner.DeleteAsync(partitionKey, rowKey);
        }

        [Fact]
        public async Task TableRateLimitingRejectsARequestWhenAnotherTookTheExpiredWindowFirst()
        {
            TestSettings.Use("{ \"Scalability\": { \"SupportScalling\": true, \"BlobStorageConnectionString\": \"" + _azurite.ConnectionString + "\" } }");
            var table = new TableClient(_azurite.ConnectionString);
            await table.InsertAsync("ratelimits", "Settings", "_login", new RateLimitRow { LastRequestUtc = DateTime.UtcNow.AddMinutes(-5) });

            var builder = new ContainerBuilder();
            builder.RegisterModule(new RateLimitingModule());
            builder.RegisterInstance(new RacingTableClient(table)).As<ITableClient>();
            using (var container = builder.Build())
            {
                var result = await container.Resolve<IRateLimitingService>().CheckSlidingWindowAsync("Settings", "/login", 60);

                Assert.False(result.IsAllowed);
            }
        }

        [Fact]
        public void BlobClientOnAzureStorageAccountStoresListsAndDeletes()
        {
            TestSettings.Use("{ \"storage\": { \"Accounts\": { \"Storage\": { \"Type\": \"Azure\", \"ConnectionString\": \"" + _azurite.ConnectionString + "\" } } } }");
            var builder = new ContainerBuilder();
            builder.RegisterModule(new StorageModule());
            using (var container = builder.Build())
            {
                var blobs = container.Resolve<IBlobClient>();
                blobs.UploadText("export.csv", "reports", "a;b");
                blobs.UploadBytes("2026", "summary.csv", "reports", new byte[] { 7 });

                Assert.Equal("a;b", blobs.DownloadText("export.csv", "reports"));
                Assert.Equal(new[] { "2026/summary.csv", "export.csv" }, blobs.ListAllBlobs("reports", null).Select(x => x.Name).OrderBy(x => x).ToArray());
                blobs.DeleteBlob("export.csv", "reports");
                Assert.Equal(new[] { "2026/summary.csv" }, blobs.ListAllBlobs("reports", null).Select(x => x.Name).ToArray());

                // Cleaning also deletes the blobs in a folder.
                blobs.CleanBlobs("reports");
                Assert.Empty(blobs.ListAllBlobs("reports", null));
            }
        }

        [Fact]
        public void TableLogSinkWritesQueuedEventsToTheDailyLogsTable()
        {
            TestSettings.Use("{ \"Logging\": { \"TableLogsConnectionString\": \"" + _azurite.ConnectionString + "\" } }");
            var listener = StorageEventListener.LogListener;
            listener.Partition = "tests";
            listener.RegisterEvents(TableLogEventSource.Log);

            listener.OnCoreEventWritten(EventLevel.Warning, "disk almost full");
            listener.Flush();

            var table = CloudStorageAccount.Parse(_azurite.ConnectionString).CreateCloudTableClient()
                .GetTableReference("Logs" + DateTimeOffset.UtcNow.ToString("yyyyMMdd"));
            var rows = table.ExecuteQuery(new TableQuery<DynamicTableEntity>()).ToArray();
            var row = Assert.Single(rows, x => x.Properties["Message"].StringValue == "disk almost full");
            Assert.Equal("Warning", row.Properties["Severity"].StringValue);
            Assert.StartsWith("tests-", row.PartitionKey);
        }
    }
}
