/*
 * Base for package metadata services: subclasses implement the queries, the blob added and deleted
 * handlers, publishing and manifest retrieval. Two helpers are provided for them.
 * CreatePackageMetadataAsync parses metadata straight from a package blob's stream.
 * GenerateManifestIfNotExistAsync takes that metadata, reads the blob again, finds an application
 * or module manifest inside it, and passes it to the matching abstract AddOrUpdateManifestAsync
 * overload. Because a null metadata makes manifest generation a no-op, the metadata is expected to
 * be created first.
 */
using System.Threading;

namespace Eldatix.AP.Store.Module.Metadata
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using CD.Manager.Pkg.Repository;
    using CD.Manager.Pkg.Repository.Contracts;
    using CD.Manager.Pkg.Repository.Helpers;
    using CD.Storage.Blob;
    using CD.Deployment.Contract;
    using CD.Deployment.Contract.Module;
    using Logging;

    internal abstract class PackageMetadataServiceBase : IPackageMetadataService
    {
        public abstract Task<List<IPackageMetadata>> GetPackageMetadataAsync(CancellationToken cancellationToken);
        public abstract Task<List<IPackageMetadata>> GetPackageMetadataAsync(string id, CancellationToken cancellationToken);
        public abstract Task<IPackageMetadata> GetPackageMetadataAsync(string id, string version, CancellationToken cancellationToken);
        public abstract Task<IPackageMetadata> GetPackageMetadataByFileNameAsync(string fileName, CancellationToken cancellationToken);
        public abstract Task<List<IPackageMetadata>> GetPackageMetadataOfLatestApplicationsAsync(CancellationToken cancellationToken);

        public abstract Task OnPackageBlobAddedAsync(ICDBlob packageBlob, CancellationToken cancellationToken);
        public abstract Task OnPackageBlobDeletedAsync(ICDBlob packageBlob, CancellationToken cancellationToken);

        public abstract Task PublishPackageMetadataAsync(IPackageMetadata packageMetadata, bool publish, CancellationToken cancellationToken);

        public abstract Task<ApplicationManifest> GetApplicationManifestAsync(string id, string version, CancellationToken cancellationToken);
        public abstract Task<ModuleManifest> GetModuleManifestAsync(string id, string version, CancellationToken cancellationToken);

        protected async Task<IPackageMetadata> CreatePackageMetadataAsync(ICDBlob packageBlob, CancellationToken cancellationToken)
        {
            APStoreModuleEventSource.Log.Informational($"{packageBlob.Name} - newly added package...");

            APStoreModuleEventSource.Log.Informational($"{packageBlob.Name} - fetching its attributes...");
            // Attributes are fetched before reading so that Properties.ContentLength and
            // LastModified, passed to the factory below, describe the stored blob.
            await packageBlob.FetchAttributesAsync(null, cancellationToken);

            APStoreModuleEventSource.Log.Informational($"{packageBlob.Name} - parsing package metadata...");
            using (var stream = await packageBlob.OpenReadAsync(null, cancellationToken))
            {
                // The factory must read everything it needs before returning, because the stream
                // is disposed as soon as the using block exits.
                return PackageMetadataFactory.Default.Create(stream, packageBlob.Name, packageBlob.Properties.ContentLength, packageBlob.Properties.LastModified);
            }
        }

        protected async Task GenerateManifestIfNotExistAsync(IPackageMetadata packageMetadata, ICDBlob packageBlob, CancellationToken cancellationToken)
        {
            // A null metadata returns before the blob is opened or anything is logged.
            if (packageMetadata == null) return;

            APStoreModuleEventSource.Log.Informational($"{packageBlob.Name} - generating manifest...");

            // The blob is opened a second time, since the stream from CreatePackageMetadataAsync
            // has already been disposed.
            using (var packageStream = await packageBlob.OpenReadAsync(null, cancellationToken))
            {
                // Only application and module packages are examined. For any other type the stream
                // is opened and closed without effect, and a package with no manifest is skipped
                // the same way.
                if (packageMetadata.PackageType.IsApplicationPackage())
                {
                    var manifest = PackageMetadataHelper.FindManifest<ApplicationManifest>(packageStream);
                    if (manifest != null)
                    {
                        // The manifest's version string is replaced with the metadata version, so
                        // a package whose metadata version is 1.2.3 stores a manifest reading
                        // "1.2.3" whatever the packaged manifest said.
                        manifest.VersionString = packageMetadata.Version.ToString();
                        await AddOrUpdateManifestAsync(packageMetadata, manifest, cancellationToken);
                    }
                }
                else if (packageMetadata.PackageType.IsModulePackage())
                {
                    // Module manifests are stored without changing their version.
                    var manifest = PackageMetadataHelper.FindManifest<ModuleManifest>(packageStream);
                    if (manifest != null)
                    {
                        await AddOrUpdateManifestAsync(packageMetadata, manifest, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Called only when a manifest was found in the package. The subclass decides where and how
        /// it is stored.
        /// </summary>
        protected abstract Task AddOrUpdateManifestAsync(IPackageMetadata packageMetadata, ApplicationManifest manifest, CancellationToken cancellationToken);

        protected abstract Task AddOrUpdateManifestAsync(IPackageMetadata packageMetadata, ModuleManifest manifest, CancellationToken cancellationToken);
    }
}
