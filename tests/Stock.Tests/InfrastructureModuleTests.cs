using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using Eldatix.TorvaNia.Stock.Administration.Reports;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Administration.Modules;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using TorvaNia.Services.Tests;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// The stock history and stock optimization modules: the store is chosen from the MongoDb
    /// settings when the container is built, so each test points the settings at its own file.
    /// </summary>
    public class InfrastructureModuleTests
    {
        /// <summary>
        /// client must be an IMongoClient when mongo is true and an IDocumentDbClientFactory
        /// otherwise, or the cast throws.
        /// </summary>
        private static IContainer Build(bool mongo, object client)
        {
            // A fresh directory per call, so no two tests read the same settings file.
            var path = Path.Combine(Path.GetTempPath(), "stock-tests-" + Guid.NewGuid().ToString("N"), "Settings.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Only MongoDb.Force is set; it selects the store.
            File.WriteAllText(path, "{ \"MongoDb\": { \"Force\": " + (mongo ? "true" : "false") + " } }");
            // Settings are static and shared by the process; the previous values are restored in
            // finally, even when Build throws.
            var (previousPath, previousPrefix) = (Settings.DefaultSettingsPath, Settings.EnvironmentVariablesPrefix);
            Settings.DefaultSettingsPath = path;
            // A random prefix keeps environment variables from overriding the file.
            Settings.EnvironmentVariablesPrefix = "T" + Guid.NewGuid().ToString("N");

            var builder = new ContainerBuilder();
            builder.RegisterModule(new StockHistoryModule { IsPerRequest = false });
            builder.RegisterModule(new StockOptimizationModule { IsPerRequest = false });
            if (mongo) builder.RegisterInstance((IMongoClient)client);
            else builder.RegisterInstance((IDocumentDbClientFactory)client);
            try
            {
                // The store is chosen during Build, so restoring the settings afterwards is
                // enough.
                return builder.Build();
            }
            finally
            {
                Settings.DefaultSettingsPath = previousPath;
                Settings.EnvironmentVariablesPrefix = previousPrefix;
            }
        }

        [Fact]
        public void Without_MongoDB_the_modules_register_the_Cosmos_repositories_per_customer()
        {
            var store = new InMemoryDocumentDbClientFactory();
            using (var container = Build(false, store))
            using (new Principal(5))
            {
                Assert.Equal("StockHistoryDocumentDbRepository", container.Resolve<IStockHistoryRepository>().GetType().Name);
                // Three bulk repositories are registered under "customerBulk".
                Assert.Equal(3, container.ResolveNamed<IEnumerable<ICustomerBulkRepository>>("customerBulk").Count());

                var snapshots = container.Resolve<IStockOptimizationSnapshotInfoRepository>();
                snapshots.AddInfo("task1", new StockOptimizationSnapshotInfo { Id = "task1" });
                // No result is available before a summary is added.
                Assert.False(snapshots.IsResultAvailable("task1"));
                // Two results, one succeeded: total 2, processed 1, failed 1.
                snapshots.AddSummary("task1", new[] { new StockOptimizationResult { IsSucceeded = true }, new StockOptimizationResult() });

                var info = snapshots.GetInfo("task1");
                Assert.Equal(new int?[] { 2, 1, 1 }, new[] { info.TotalNumberOfItems, info.ProcessedNumberOfItems, info.FailedNumberOfItems });
                Assert.True(snapshots.IsResultAvailable("task1"));
                // Each module writes to its own collection.
                Assert.Equal(new[] { "stock-history", "stock-optimization" }, store.Collections.Keys.OrderBy(x => x).ToArray());
            }
        }

        [Fact]
        public void With_MongoDB_optimization_results_are_versioned_per_task_and_a_stale_version_is_refused()
        {
            var client = new InfrastructureInMemoryMongoClient();
            using (var container = Build(true, client))
            using (new Principal(5))
            {
                Assert.Equal("StockHistoryMongoDbRepository", container.Resolve<IStockHistoryRepository>().GetType().Name);
                var results = container.Resolve<IStockOptimizationResultRepository>();
                Assert.Equal("StockOptimizationResultMongoDbRepository", results.GetType().Name);

                results.AddForItem("opt", "i1", "d1", new StockOptimizationResult { Id = "r1", ItemExternalId = "A", DeviceId = "d1", Version = 1 });
                results.AddForItem("sim", "i1", "d1", new StockOptimizationResult { Id = "r2", ItemExternalId = "A", DeviceId = "d1", Version = 1 });
                // A null result for a task, item and device already stored leaves r1 in place.
                results.AddForItem("opt", "i1", "d1", null);
                Assert.Equal("r1", results.GetResult("opt").Single().Id);

                // Two readers of version 1: the first update wins, the second is refused.
                var first = results.GetResult("opt");
                // Both reads are copies at version 1.
                var second = results.GetResult("opt");
                results.UpdateResults("opt", first);
                Assert.Equal(2, results.GetResult("opt").Single().Version);

                // The refusal surfaces as a plain Exception wrapping EF's
                // OptimisticConcurrencyException.
                var stale = Assert.Throws<Exception>(() => results.UpdateResults("opt", second));
                Assert.IsType<System.Data.Entity.Core.OptimisticConcurrencyException>(stale.InnerException);

                // The simulation's results move on; the optimization's keep their version.
                results.UpdateSimulationResults("sim", results.GetSimulationResult("sim"), "opt", results.GetResult("opt"));
                Assert.Equal(2, results.GetSimulationResult("sim").Single().Version);
                Assert.Equal(2, results.GetResult("opt").Single().Version);

                // A result with no stored match for its item and device is added to the task.
                results.UpdateResults("opt", new[] { new StockOptimizationResult { Id = "r3", ItemExternalId = "A", DeviceId = "d2", Version = 1 } });
                // d2 had no match, so it sits beside d1.
                Assert.Equal(new[] { "d1", "d2" }, results.GetResult("opt").Select(x => x.DeviceId).OrderBy(x => x));
            }

            // Same client, another customer: customer 6 sees none of customer 5's results.
            using (new Principal(6))
            using (var container = Build(true, client))
            {
                Assert.Empty(container.Resolve<IStockOptimizationResultRepository>().GetResult("opt"));
            }
        }

        [Fact]
        public void Stock_history_documents_with_unknown_fields_still_read()
        {
            // Registers the class maps, which must be in place before StockHistory is first
            // deserialized.
            StockHistoryModule.RegisterMongoDbClassMaps();

            var document = new StockHistory { Id = ObjectId.GenerateNewId().ToString(), CustomerId = 2, StockId = "S1", Quantity = 4 }.ToBsonDocument();
            // A field StockHistory does not declare.
            document.Add("RemovedLongAgo", 1);

            var read = BsonSerializer.Deserialize<StockHistory>(document);
            Assert.Equal("S1", read.StockId);
            Assert.Equal(4, read.Quantity);
        }
    }
}
