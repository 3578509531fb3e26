using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using Eldatix.CD.Storage.Blob;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Administration;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Database;
using Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Repositories.DailyUse;
using TorvaNia.Services.Tests;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// The stock repositories' reads that need no SQL Server: EF queries answered through the
    /// unit of work's repository decorator, and the blob-backed document and matching-item stores on
    /// the file-system storage provider.
    /// </summary>
    public class InfrastructureRepositoryTests
    {
        // Answers the repositories' queries from memory, as the unit of work does from its own cache.
        private sealed class Rows : IRepositoryDecorator
        {
            /// <summary>
            /// Rows of every type; Query picks them by runtime type.
            /// </summary>
            public readonly List<object> Items = new List<object>();
            public IQueryable<TEntity> Query<TEntity>() where TEntity : class => Items.OfType<TEntity>().AsQueryable();
            public int? GetVersion<TEntity>(TEntity entity) where TEntity : class => null;
            /// <summary>
            /// Saves always succeed, and post-save actions run at once.
            /// </summary>
            public bool SaveChanges<TEntity>() where TEntity : class => true;
            public void RegisterPostSaveAction<TEntity>(Action action) where TEntity : class => action();
        }

        // Never opened: every query goes through the decorator.
        private static DbContext NoDatabase() => new DbContext("Data Source=127.0.0.1,1;Initial Catalog=none");

        /// <summary>
        /// Resolves IBlobClient through the storage module over a directory under root, so blobs
        /// are files on disk.
        /// </summary>
        private static IBlobClient FileSystemBlobs(string root)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new Eldatix.TorvaNia.Infrastructure.Storage.StorageModule());
            builder.RegisterInstance(new StorageAccountFileSystem(root).CreateBlobClient()).As<ICDBlobClient>();
            return builder.Build().Resolve<IBlobClient>();
        }

        [Fact]
        public void Daily_use_item_identification_lists_the_item_custom_fields_once_per_repository()
        {
            var rows = new Rows();
            // Only Item fields are listed; CF8 belongs to Stock and is left out.
            rows.Items.Add(new CustomField { Id = "CF7", Entity = CustomFieldEntity.Item });
            rows.Items.Add(new CustomField { Id = "CF8", Entity = CustomFieldEntity.Stock });
            var customFields = new CustomFieldDbRepository(NoDatabase()) { RepositoryDecorator = rows };
            var lookups = new StockDailyUseLookupRepository(customFields);

            var identification = lookups.Get().Single(x => x.Id == "DailyUseItemIdentification").Values;
            // The enum names come first, then "CustomField" plus the id for each item field.
            Assert.Equal(Enum.GetNames(typeof(Eldatix.TorvaNia.Stock.Lookups.DailyUseItemIdentification)).Concat(new[] { "CustomFieldCF7" }), identification);

            // The list is built once: a field added later shows only in a new repository.
            rows.Items.Add(new CustomField { Id = "CF9", Entity = CustomFieldEntity.Item });
            Assert.DoesNotContain("CustomFieldCF9", lookups.Get().Single(x => x.Id == "DailyUseItemIdentification").Values);
            Assert.Contains("CustomFieldCF9", new StockDailyUseLookupRepository(customFields).Get().Single(x => x.Id == "DailyUseItemIdentification").Values);
        }

        [Fact]
        public void Daily_use_assignments_lose_their_consignment_flag_unless_the_customer_allows_consignment()
        {
            // With null, no settings row is added.
            IItemDeviceAssignmentRepository Assignments(bool? allowed)
            {
                var rows = new Rows();
                rows.Items.Add(new ItemDeviceAssignment { Id = "a1", ItemId = "i1", IsConsignment = true });
                if (allowed.HasValue) rows.Items.Add(new SettingsView { Id = "s", AreConsignmentsAllowed = allowed.Value });
                var settings = new SettingsViewDbRepository(NoDatabase()) { RepositoryDecorator = rows };
                return new ItemDeviceAssignmentDailyUseDbRepository(NoDatabase(), settings) { RepositoryDecorator = rows };
            }

            // Read through the interface the services take, still composable as a query.
            Assert.False(Assignments(false).Get().AsNoTracking().Single(x => x.ItemId == "i1").IsConsignment);
            // Reading by id applies the same rule.
            Assert.False(Assignments(false).Get("a1").IsConsignment);
            Assert.True(Assignments(true).Get().AsNoTracking().Single(x => x.ItemId == "i1").IsConsignment);
            // With no settings row, the flag is kept as stored.
            Assert.True(Assignments(null).Get("a1").IsConsignment);
        }

        [Fact]
        public void Documents_are_stored_per_customer_in_their_container()
        {
            // A new root per run keeps files from other runs out.
            var root = Path.Combine(Path.GetTempPath(), "stock-blobs-" + Guid.NewGuid().ToString("N"));
            var blobs = FileSystemBlobs(root);
            var documents = new DocumentStreamRepository(blobs);

            using (new Principal(3))
            {
                // Customer 3 stores document 42 as file "3.42" in container "ssdocuments".
                documents.AddAsync("42", new MemoryStream(Encoding.UTF8.GetBytes("manual"))).Wait();
                using (var reader = new StreamReader(documents.GetAsync("42").Result))
                {
                    Assert.Equal("manual", reader.ReadToEnd());
                }
            }

            Assert.True(File.Exists(Path.Combine(root, "ssdocuments", "3.42")));
            using (new Principal(4))
            {
                // Customer 4 has no "4.42", so the read fails.
                Assert.ThrowsAny<Exception>(() => documents.GetAsync("42").Result);
            }

            using (new Principal(3))
            {
                // Both deletes report true for document 42 under customer 3, and afterwards the
                // file is gone.
                Assert.True(new SerializedItemDocumentStreamRepository(blobs).Delete("42"));
                Assert.True(documents.Delete("42"));
            }

            Assert.False(File.Exists(Path.Combine(root, "ssdocuments", "3.42")));
        }

        [Fact]
        public void Matching_items_read_from_their_blob_parse_the_same_through_the_database_repository()
        {
            var blobs = FileSystemBlobs(Path.Combine(Path.GetTempPath(), "stock-blobs-" + Guid.NewGuid().ToString("N")));
            // Blob name is the catalog item id; the content lists its matching ids as
            // CatalogItemIds.
            blobs.UploadText("cat1", "ssmatchingitemsfi", "{\"CatalogItemIds\":[\"cat2\",\"cat3\"]}");
            blobs.UploadText("cat4", "ssmatchingitemsfi", "{\"CatalogItemIds\":[]}");
            var fromBlobs = new DailyUseMatchingItemRepository(blobs);

            var relation = fromBlobs.Get("cat1");
            Assert.True(relation.HasMatchingItems);
            // An empty list means no matching items.
            Assert.False(fromBlobs.Get("cat4").HasMatchingItems);
            Assert.Equal(new[] { "cat2", "cat3" }, fromBlobs.GetOrParseMachingItems("cat1"));
            // The blob store cannot list every relation.
            Assert.Throws<NotSupportedException>(() => fromBlobs.Get());

            // The synchronized copy keeps the same JSON in Data; with none given, it is read by id.
            var rows = new Rows();
            rows.Items.Add(relation);
            var fromDatabase = new DailyUseMatchingItemDbRepository(NoDatabase()) { RepositoryDecorator = rows };
            Assert.Equal(new[] { "cat2", "cat3" }, fromDatabase.GetOrParseMachingItems("cat1"));
            // Bytes given are parsed instead of the stored Data, so the empty list wins over cat2
            // and cat3.
            Assert.Empty(fromDatabase.GetOrParseMachingItems("cat1", Encoding.UTF8.GetBytes("{\"CatalogItemIds\":[]}")));
        }
    }
}
