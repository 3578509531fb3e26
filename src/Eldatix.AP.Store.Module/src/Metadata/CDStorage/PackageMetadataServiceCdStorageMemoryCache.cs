/*
 * Serves package metadata from an in-memory PersistedPackages set that is built once, on first
 * use, by reconciling the JSON metadata blobs in storage with the .nupkg blobs actually present.
 * Reads answer from that set without touching storage. Blob add and delete events and publish
 * calls first update the manifest and metadata blobs in storage and then the in-memory set. The
 * set lives behind a Lazy whose factory blocks on SynchronizeDataAsync, so whichever member is
 * called first pays the full sync cost; EagerInitialize lets a caller start that sync early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.AP.Store.Module.Logging;
using Eldatix.AP.Store.Module.Storage;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Storage.Blob;
using Eldatix.CD.Storage.Client.Extensions;

namespace Eldatix.AP.Store.Module.Metadata.CDStorage
{
    internal class PackageMetadataServiceCdStorageMemoryCache : PackageMetadataServiceCdStorageBase
    {
        /// <summary>
        /// Value runs SynchronizeDataAsync and blocks for its result; with the default Lazy mode,
        /// an exception from a failed sync is cached and rethrown on every later access.
        /// </summary>
        private readonly Lazy<PersistedPackages> _persistedPackages; 
        /// <summary>
        /// When true, Application packages discovered during sync start out published; packages
        /// added later through OnPackageBlobAddedAsync always start unpublished.
        /// </summary>
        private readonly bool _autoPublishApplications;

        public PackageMetadataServiceCdStorageMemoryCache(ApsContainers apsContainers, bool autoPublishApplications)
            : base(apsContainers)
        {
            _autoPublishApplications = autoPublishApplications;
            // Task.Run keeps the async sync's continuations off the blocked caller's context while
            // .Result waits, and any failure surfaces wrapped in an AggregateException.
            _persistedPackages = new Lazy<PersistedPackages>(() => Task.Run(() => SynchronizeDataAsync(CancellationToken.None)).Result);
        }

        /// <summary>
        /// Forces the lazy sync now and logs rather than throws on failure; because the Lazy caches
        /// the exception, later reads will still throw it.
        /// </summary>
        public void EagerInitialize()
        {
            try
            {
                var packages = _persistedPackages.Value;
            }
            catch (Exception ex)
            {
                APStoreModuleEventSource.Log.Error(ex.ToString());
            }

        }

        #region Persisted Packages

        public override Task<List<IPackageMetadata>> GetPackageMetadataAsync(CancellationToken cancellationToken)
        {    
            return Task.FromResult(_persistedPackages.Value.GetPackages());
        }

        public override Task<List<IPackageMetadata>> GetPackageMetadataAsync(string id, CancellationToken cancellationToken)
        {
            return Task.FromResult(_persistedPackages.Value.GetPackagesById(id));
        }

        public override Task<IPackageMetadata> GetPackageMetadataAsync(string id, string version,
            CancellationToken cancellationToken)
        {
            return Task.FromResult(_persistedPackages.Value.GetPackageByIdAndVersion(id, version));
        }

        public override Task<IPackageMetadata> GetPackageMetadataByFileNameAsync(string fileName, CancellationToken cancellationToken)
        {
            return Task.FromResult(_persistedPackages.Value.GetPackageByFileName(fileName));
        }

        public override Task<List<IPackageMetadata>> GetPackageMetadataOfLatestApplicationsAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(_persistedPackages.Value.GetPublishedLatestApplications());
        }

        public override async Task OnPackageBlobAddedAsync(ICDBlob packageBlob, CancellationToken cancellationToken)
        {
            var packageMetadata = _persistedPackages.Value.GetPackageByFileName(packageBlob.Name);
            if (packageMetadata != null)
            {
                // a package with same name should have been fully processed
                return;
            }

            packageMetadata = await CreatePackageMetadataAsync(packageBlob, cancellationToken);
            // A null result means no metadata could be built from the blob, so it is not tracked
            // at all.
            if (packageMetadata == null)
            {
                return;
            }
            // The manifest and the unpublished metadata blob are written before the in-memory add,
            // so if either throws the name stays out of the set and a repeated add is not
            // short-circuited.
            await GenerateManifestIfNotExistAsync(packageMetadata, packageBlob, cancellationToken);
            await GeneratePackageMetadataIfNotExistAsync(packageMetadata, false, cancellationToken);

            _persistedPackages.Value.Add(new PersistedPackageMetadata { PackageMetadata = packageMetadata, IsPublished = false });
        }

        public override async Task OnPackageBlobDeletedAsync(ICDBlob packageBlob, CancellationToken cancellationToken)
        {
            var metadata = _persistedPackages.Value.GetPackageByFileName(packageBlob.Name);
            if (metadata != null)
            {
                // Both the published and the unpublished metadata variants are deleted, since the
                // in-memory flag is not consulted; a file name not in the set is ignored.
                await DeleteManifestIfExistAsync(metadata, cancellationToken);
                await DeleteMetadataIfExistAsync(metadata, true, cancellationToken);
                await DeleteMetadataIfExistAsync(metadata, false, cancellationToken);
                _persistedPackages.Value.Remove(metadata);
            }
        }

        public override async Task PublishPackageMetadataAsync(IPackageMetadata packageMetadata, bool publish,
            CancellationToken cancellationToken)
        {
            if (packageMetadata != null)
            {
                // Deletes the opposite variant first and then writes the target one, so
                // publish=true removes the unpublished blob and creates the published blob. A null
                // package does nothing.
                await DeleteMetadataIfExistAsync(packageMetadata, !publish, cancellationToken);
                await GeneratePackageMetadataIfNotExistAsync(packageMetadata, publish, cancellationToken);
                _persistedPackages.Value.Publish(packageMetadata, publish);
            }
        }

        private async Task<PersistedPackages> SynchronizeDataAsync(CancellationToken cancellationToken)
        {
            var persistedMetadata = await GetSerializedMetadataList(cancellationToken);

            // Keys are file names, and each value pairs the persisted record with a
            // seen-in-storage flag that starts false; ToDictionary throws if two metadata blobs
            // share a file name.
            var packagesDict = persistedMetadata.ToDictionary(i => i.PackageMetadata.FileName, i => new Tuple<PersistedPackageMetadata, bool>(i, false));

            // iterate packages and generate metadata if it does not exist
            APStoreModuleEventSource.Log.Informational("Iterating through current state in storage...");
            var packageBlobs = await GetInstalledNupkgs(cancellationToken);
            foreach (var packageBlob in packageBlobs)
            {
                APStoreModuleEventSource.Log.Informational($"{packageBlob.Name}");

                if (!packagesDict.ContainsKey(packageBlob.Name))
                {
                    // Only blobs with no persisted metadata are built here, and the published flag
                    // decides which metadata blob variant gets written.
                    IPackageMetadata metadata = await CreatePackageMetadataAsync(packageBlob, cancellationToken);
                    if (metadata != null)
                    {
                        var isPublished = (metadata.PackageType == PackageType.Application) && _autoPublishApplications;
                        packagesDict.Add(packageBlob.Name, new Tuple<PersistedPackageMetadata, bool>(new PersistedPackageMetadata { PackageMetadata = metadata, IsPublished = isPublished }, true));
                        await GeneratePackageMetadataIfNotExistAsync(metadata, isPublished, cancellationToken);
                    }
                }

                Tuple<PersistedPackageMetadata, bool> tp;
                // This lookup fails only when metadata creation returned null, and such blobs are
                // skipped without a manifest.
                if (!packagesDict.TryGetValue(packageBlob.Name, out tp))
                {
                    continue;
                }
                // Setting the flag to true records that the .nupkg still exists; the manifest is
                // ensured for every surviving package, including ones whose metadata was already
                // persisted.
                packagesDict[packageBlob.Name] = new Tuple<PersistedPackageMetadata, bool>(tp.Item1, true);
                await GenerateManifestIfNotExistAsync(tp.Item1.PackageMetadata, packageBlob, cancellationToken);
            }

            // iterate persisted package metadata, and remove metadata of package that not exist
            var deletedPackages = packagesDict.Where(i => i.Value.Item2 == false).Select(i => i.Value.Item1);
            // Entries still false have metadata but no matching .nupkg, so their manifest and the
            // metadata variant for their published flag are deleted. Example: metadata for a.nupkg
            // and b.nupkg with only a.nupkg in storage keeps a and deletes b's blobs.
            foreach (var deleted in deletedPackages)
            {
                await DeleteManifestIfExistAsync(deleted.PackageMetadata, cancellationToken);
                await DeleteMetadataIfExistAsync(deleted.PackageMetadata, deleted.IsPublished, cancellationToken);
            }

            // The shared static PersistedPackages.Default is filled and returned, so every
            // instance of this class that syncs writes into the same set.
            PersistedPackages.Default.Initialize(packagesDict.Where(i => i.Value.Item2 == true).Select(i => i.Value.Item1));
            return PersistedPackages.Default;
        }

        private async Task<List<PersistedPackageMetadata>> GetSerializedMetadataList(
            CancellationToken cancellationToken)
        {
            APStoreModuleEventSource.Log.Informational("Deserializing persisted package metadata...");
            var blobs = await ApsContainers.GetMetadataBlobRefsAsync(MetadataPrefix, cancellationToken);
            return blobs.Select(blob =>
            {
                // Each blob is deserialized by blocking on .Result inside the Select, one at a
                // time; ToList forces all of them before the method returns.
                var metadata = blob.Blob.DeserializeFromJsonStreamAsync<IPackageMetadata>(cancellationToken).Result;
                // A record counts as published when its lowercased blob name begins with the
                // metadata, application and published prefixes joined in that order.
                return new PersistedPackageMetadata
                {
                    PackageMetadata = metadata,
                    IsPublished = blob.Blob.Name.ToLowerInvariant().StartsWith(MetadataPrefix + ApplicationPrefix + PublishedPrefix)
                };
            }).ToList();
        }

        private async Task<IEnumerable<ICDBlob>> GetInstalledNupkgs(CancellationToken cancellationToken)
        {
            var blobs = await ApsContainers.GetNupkgsBlobRefsAsync(cancellationToken);
            // Keeps only blobs whose extension is .nupkg in any letter case, e.g. Pkg.1.0.NUPKG
            // stays and pkg.1.0.nuspec is dropped; the sequence is lazy, so filtering runs when
            // the caller enumerates it.
            return blobs
                .Where(packageBlob => string.Equals(".nupkg", Path.GetExtension(packageBlob.Blob.Name), StringComparison.InvariantCultureIgnoreCase))
                .Select(i => i.Blob);
        }

        #endregion
    }    
}
