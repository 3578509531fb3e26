/*
 * Keeps package metadata and manifests in three Azure tables: one for package metadata rows, one
 * for application manifests and one for module manifests. Each table accessor gets a reference and
 * creates the table if needed before every operation, so callers need no setup step. When a
 * package blob is added, metadata is built from it, a manifest is generated if none exists, and
 * the metadata rows are upserted. When a blob is deleted, its metadata is found by blob name and
 * its metadata rows and both manifest rows are removed. Reads either fetch one row by the
 * partition and row keys built by the entity classes, or scan a partition or a whole table.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Newtonsoft.Json;
using Eldatix.AP.Store.Module.Metadata.TableStorage.Entities;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Deployment.Contract.Module;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.AP.Store.Module.Metadata.TableStorage
{
    internal class PackageMetadataServiceTableStorage : PackageMetadataServiceBase
    {
        /// <summary>
        /// Created once in the constructor and shared by all three table accessors; each operation
        /// gets its own CloudTable reference from it.
        /// </summary>
        private readonly CloudTableClient _tableClient;

        public PackageMetadataServiceTableStorage(string connectionString)
        {
            // Only null is rejected here; a malformed string makes CloudStorageAccount.Parse throw
            // instead.
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            CloudStorageAccount account = CloudStorageAccount.Parse(connectionString);
            _tableClient = account.CreateCloudTableClient();
        }

        /// <summary>
        /// CreateIfNotExistsAsync runs on every call, so each public operation first makes an
        /// existence request to the service before doing its own work.
        /// </summary>
        private async Task<CloudTable> GetPackageMetadataTable(CancellationToken cancellationToken)
        {
            var table = _tableClient.GetTableReference("APSPackageMetadata");
            await table.CreateIfNotExistsAsync(cancellationToken);
            return table;
        }

        private async Task<CloudTable> GetModuleManifestTable(CancellationToken cancellationToken)
        {
            var table = _tableClient.GetTableReference("APSModuleManifest");
            await table.CreateIfNotExistsAsync(cancellationToken);
            return table;
        }

        private async Task<CloudTable> GetApplicationManifestTable(CancellationToken cancellationToken)
        {
            var table = _tableClient.GetTableReference("APSApplicationManifest");
            await table.CreateIfNotExistsAsync(cancellationToken);
            return table;
        }

        /// <summary>
        /// Returns every row in the "filename" partition, the same partition that the file-name
        /// lookup reads. The query runs only when the foreach enumerates it, and those calls are
        /// blocking rather than awaited.
        /// </summary>
        public override async Task<List<IPackageMetadata>> GetPackageMetadataAsync(CancellationToken cancellationToken)
        {
            CloudTable table = await GetPackageMetadataTable(cancellationToken);
            var entities =
                table.CreateQuery<PackageMetadataTableEntity>()
                    .Where(entity => entity.PartitionKey == "filename");

            List<IPackageMetadata> metadataList = new List<IPackageMetadata>();
            foreach (var entity in entities)
            {
                metadataList.Add(entity.GetMetadata());
            }
            return metadataList;
        }

        public override async Task<IPackageMetadata> GetPackageMetadataAsync(string id, string version, CancellationToken cancellationToken)
        {
            CloudTable table = await GetPackageMetadataTable(cancellationToken);
            // Version.Parse throws on a malformed string such as "abc" before any table access.
            // The row key is built with published set to false, so only the unpublished row is
            // read. A missing row gives a null Result, and the ?. turns that into a null return.
            var operation = TableOperation.Retrieve<PackageMetadataTableEntity>(PackageMetadataTableEntity.GetPartitionKey(id), PackageMetadataTableEntity.GetRowKey(Version.Parse(version), false));

            var result = await table.ExecuteAsync(operation, cancellationToken);
            return ((PackageMetadataTableEntity)result.Result)?.GetMetadata();
        }

        public override async Task<IPackageMetadata> GetPackageMetadataByFileNameAsync(string fileName, CancellationToken cancellationToken)
        {
            CloudTable table = await GetPackageMetadataTable(cancellationToken);
            // The row key comes from the file name alone. A blob name with no stored row returns
            // null.
            var operation = TableOperation.Retrieve<PackageMetadataTableEntity>("filename", PackageMetadataTableEntity.GetRowKey(fileName));

            var result = await table.ExecuteAsync(operation, cancellationToken);
            return ((PackageMetadataTableEntity)result.Result)?.GetMetadata();
        }

        /// <summary>
        /// Joins every application manifest to its published metadata row, then keeps only the
        /// newest version of each application id.
        /// </summary>
        public override async Task<List<IPackageMetadata>> GetPackageMetadataOfLatestApplicationsAsync(CancellationToken cancellationToken)
        {
            CloudTable table = await GetPackageMetadataTable(cancellationToken);

            var manifests = await GetAllApplicationManifestsAsync(cancellationToken);

            var applications = new ConcurrentBag<IPackageMetadata>();

            List<Task> tasks = new List<Task>();
            foreach (var manifest in manifests)
            {
                // Starts one task per manifest. Each task makes a blocking Execute call, and the
                // tasks can add results at the same time, which is why a ConcurrentBag collects
                // them.
                tasks.Add(Task.Factory.StartNew(() =>
                {
                    // The row key uses published set to true. A manifest whose package has no
                    // published row gets a null result and is skipped at the check below.
                    var operation = TableOperation.Retrieve<PackageMetadataTableEntity>(
                                    PackageMetadataTableEntity.GetPartitionKey(manifest.Id),
                                    PackageMetadataTableEntity.GetRowKey(manifest.Version, published: true));

                    var metadata = (table.Execute(operation)
                                         .Result as PackageMetadataTableEntity)?.GetMetadata();
                    if (metadata != null)
                        applications.Add(metadata);
                }, cancellationToken));
            }

            await Task.WhenAll(tasks);

            // For example, published rows for id A at 1.0 and 2.0 and for id B at 1.0 give a list
            // holding A 2.0 and B 1.0. The order of the final list is not defined.
            return applications.GroupBy(i => i.Id)
                               .Select(i => i.OrderByDescending(j => j.Version)
                                             .First())
                               .ToList();
        }

        public override async Task OnPackageBlobAddedAsync(ICDBlob packageBlob, CancellationToken cancellationToken)
        {
            // Create and save metadata
            var packageMetadata = await CreatePackageMetadataAsync(packageBlob, cancellationToken);
            // A null result means no metadata was produced for the blob, so no manifest is
            // generated and no rows are written.
            if (packageMetadata == null) return;

            // Generate manifest is not existing
            await GenerateManifestIfNotExistAsync(packageMetadata, packageBlob, cancellationToken);

            // Add/update manifest with metadata
            await AddOrUpdateMetadataAsync(packageMetadata, cancellationToken);
        }

        /// <summary>
        /// Only a blob whose name matches a stored row causes any deletion; other blobs are
        /// ignored. The metadata rows go first, then the application manifest and then the module
        /// manifest.
        /// </summary>
        public override async Task OnPackageBlobDeletedAsync(ICDBlob packageBlob, CancellationToken cancellationToken)
        {
            var packageMetadata = await GetPackageMetadataByFileNameAsync(packageBlob.Name, cancellationToken);
            if (packageMetadata != null)
            {
                await DeleteMetadataAsync(packageMetadata, cancellationToken);
                await DeleteApplicationManifestAsync(packageMetadata, cancellationToken);
                await DeleteModuleManifestAsync(packageMetadata, cancellationToken);
            }
        }

        /// <summary>
        /// Writes a single row with the given published flag. InsertOrReplace overwrites any
        /// existing row with the same keys, so calling this again just flips the flag.
        /// </summary>
        public override async Task PublishPackageMetadataAsync(IPackageMetadata packageMetadata, bool publish, CancellationToken cancellationToken)
        {
            CloudTable table = await GetPackageMetadataTable(cancellationToken);
            var entity = PackageMetadataTableEntity.Create(packageMetadata, published: publish);
            var updateOperation = TableOperation.InsertOrReplace(entity);
            await table.ExecuteAsync(updateOperation, cancellationToken);
        }

        public override async Task<ApplicationManifest> GetApplicationManifestAsync(string id, string version, CancellationToken cancellationToken)
        {
            CloudTable table = await GetApplicationManifestTable(cancellationToken);
            // Same pattern as the metadata lookup: a malformed version throws, and a missing row
            // returns null.
            var operation = TableOperation.Retrieve<ApplicationManifestTableEntity>(ApplicationManifestTableEntity.GetPartitionKey(id), ApplicationManifestTableEntity.GetRowKey(Version.Parse(version)));
            var result = await table.ExecuteAsync(operation, cancellationToken);

            return ((ApplicationManifestTableEntity)result.Result)?.GetManifest();
        }

        public override async Task<ModuleManifest> GetModuleManifestAsync(string id, string version, CancellationToken cancellationToken)
        {
            CloudTable table = await GetModuleManifestTable(cancellationToken);
            // Reads from the module manifest table with the same keying and the same
            // null-on-missing behaviour as the application manifest lookup.
            var operation = TableOperation.Retrieve<ModuleManifestTableEntity>(ModuleManifestTableEntity.GetPartitionKey(id), ModuleManifestTableEntity.GetRowKey(Version.Parse(version)));
            var result = await table.ExecuteAsync(operation, cancellationToken);

            return ((ModuleManifestTableEntity)result.Result)?.GetManifest();
        }

        /// <summary>
        /// The two overloads differ only in target table and entity type. InsertOrReplace means a
        /// repeated call for the same package replaces the stored manifest instead of failing.
        /// </summary>
        protected override async Task AddOrUpdateManifestAsync(IPackageMetadata packageMetadata, ApplicationManifest manifest, CancellationToken cancellationToken)
        {
            CloudTable table = await GetApplicationManifestTable(cancellationToken);
            var entity = new ApplicationManifestTableEntity(packageMetadata, manifest);
            var updateOperation = TableOperation.InsertOrReplace(entity);
            await table.ExecuteAsync(updateOperation, cancellationToken);
        }

        protected override async Task AddOrUpdateManifestAsync(IPackageMetadata packageMetadata, ModuleManifest manifest, CancellationToken cancellationToken)
        {
            CloudTable table = await GetModuleManifestTable(cancellationToken);
            var entity = new ModuleManifestTableEntity(packageMetadata, manifest);
            var updateOperation = TableOperation.InsertOrReplace(entity);
            await table.ExecuteAsync(updateOperation, cancellationToken);
        }

        /// <summary>
        /// Reads the partition derived from id and returns one entry per stored row, or an empty
        /// list if the partition holds none.
        /// </summary>
        public override async Task<List<IPackageMetadata>> GetPackageMetadataAsync(string id, CancellationToken cancellationToken)
        {
            CloudTable table = await GetPackageMetadataTable(cancellationToken);
            var entities =
                table.CreateQuery<PackageMetadataTableEntity>()
                    .Where(entity => entity.PartitionKey == PackageMetadataTableEntity.GetPartitionKey(id));

            List<IPackageMetadata> metadataList = new List<IPackageMetadata>();
            foreach (var entity in entities)
            {
                metadataList.Add(entity.GetMetadata());
            }
            return metadataList;
        }

        private async Task AddOrUpdateMetadataAsync(IPackageMetadata packageMetadata, CancellationToken cancellationToken)
        {
            CloudTable table = await GetPackageMetadataTable(cancellationToken);
            // Writes the rows from CreateList without the published row, so an existing published
            // row is left as is. All writes are started together, and WhenAll rethrows a failure
            // only after every write has finished.
            var entities = PackageMetadataTableEntity.CreateList(packageMetadata, includePublished: false);
            var tasks = new List<Task>();
            foreach (var entity in entities)
                tasks.Add(table.ExecuteAsync(TableOperation.InsertOrReplace(entity), cancellationToken));
            await Task.WhenAll(tasks);
        }

        private async Task DeleteMetadataAsync(IPackageMetadata packageMetadata, CancellationToken cancellationToken)
        {
            // Note: not sure about asynch parallel deletion here - races may be an issue

            CloudTable table = await GetPackageMetadataTable(cancellationToken);
            // Built from the entity list with the published row, so every row key written for the
            // package is removed.
            var entities = PackageMetadataTableEntity.CreateList(packageMetadata, includePublished: true);
            // Each upsert is awaited before its delete is queued, so the row exists by the time
            // the delete runs. The deletes themselves run concurrently and are awaited together at
            // the end.
            var tasks = new List<Task>();
            foreach (var entity in entities)
            {
                // Update - or else the delete will fail
                await table.ExecuteAsync(TableOperation.InsertOrReplace(entity), cancellationToken);

                // Setting E-tag to "*" to overwrite if needed
                entity.ETag = "*";
                tasks.Add(table.ExecuteAsync(TableOperation.Delete(entity), cancellationToken));
            }
            await Task.WhenAll(tasks);
        }

        private async Task DeleteApplicationManifestAsync(IPackageMetadata packageMetadata,
                                                  CancellationToken cancellationToken)
        {
            // Runs for every deleted package. Because of the upsert step, a package that had only
            // one kind of manifest still deletes cleanly from the other table.
            CloudTable table = await GetApplicationManifestTable(cancellationToken);
            // This entity is built from the metadata alone, which is enough to produce the keys
            // that the upsert and the delete target.
            var entity = new ApplicationManifestTableEntity(packageMetadata);

            // Update - or else the delete will fail
            await table.ExecuteAsync(TableOperation.InsertOrReplace(entity), cancellationToken);

            // Setting E-tag to "*" to overwrite if needed
            entity.ETag = "*";
            await table.ExecuteAsync(TableOperation.Delete(entity), cancellationToken);
        }

        private async Task DeleteModuleManifestAsync(IPackageMetadata packageMetadata,
                                                     CancellationToken cancellationToken)
        {
            CloudTable table = await GetModuleManifestTable(cancellationToken);
            // Mirrors the application manifest deletion, but against the module manifest table
            // with its own entity type.
            var entity = new ModuleManifestTableEntity(packageMetadata);

            // Update - or else the delete will fail
            await table.ExecuteAsync(TableOperation.InsertOrReplace(entity), cancellationToken);

            // Setting E-tag to "*" to overwrite if needed
            entity.ETag = "*";
            await table.ExecuteAsync(TableOperation.Delete(entity), cancellationToken);
        }

        private async Task<List<ApplicationManifest>> GetAllApplicationManifestsAsync(CancellationToken cancellationToken)
        {
            CloudTable table = await GetApplicationManifestTable(cancellationToken);

            // The Select is an identity projection, so this reads every row in every partition of
            // the application manifest table.
            var query = table.CreateQuery<ApplicationManifestTableEntity>()
                             .Select(entity => entity);

            List<ApplicationManifest> manifests = new List<ApplicationManifest>();
            foreach (var entity in query)
            {
                // Each row is turned back into a manifest. The result is in query order and can be
                // empty when the table has no rows.
                manifests.Add(entity.GetManifest());
            }
            return manifests;
        }
    }
}
