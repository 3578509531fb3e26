/*
 * Stores package metadata and manifests as JSON blobs in a metadata container and reads, writes
 * and deletes them. Each blob name is built from a fixed prefix, extra prefixes for application
 * packages, the lowercased IdWithVersion and a ".json" suffix. A manifest lookup first resolves
 * the package's metadata through GetPackageMetadataAsync, then deserializes the manifest blob
 * whose name comes from that metadata. Manifest writes serialize over the named blob, while
 * metadata is written only when its blob is absent.
 */
namespace Eldatix.AP.Store.Module.Metadata.CDStorage
{
    using System;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Eldatix.AP.Store.Module.Storage;
    using CD.Manager.Pkg.Repository.Contracts;
    using CD.Deployment.Contract;
    using CD.Deployment.Contract.Module;
    using CD.Storage.Blob;
    using CD.Storage.Client.Extensions;
    using Eldatix.CD.Manager.Pkg.Repository;

    /// <summary>
    /// Cd storage based implementation of the package metadata service.
    /// </summary>
    internal abstract class PackageMetadataServiceCdStorageBase : PackageMetadataServiceBase
    {
        protected const string MetadataPrefix = "metadata_";
        protected const string ApplicationPrefix = "application_";
        protected const string ManifestPrefix = "manifest_";
        protected const string PublishedPrefix = "published_";
        protected const string JsonSuffix = ".json";
        /// <summary>
        /// Turns blob names into blob references in the metadata container; set once by the
        /// constructor and never null.
        /// </summary>
        protected readonly ApsContainers ApsContainers;

        protected PackageMetadataServiceCdStorageBase(ApsContainers apsContainers)
        {
            if (apsContainers == null)
            {
                throw new ArgumentNullException(nameof(apsContainers));
            }

            this.ApsContainers = apsContainers;
        }

        /// <summary>
        /// Yields the default value instead of throwing when the metadata or manifest cannot be
        /// read, because FindManifestAsync swallows every exception.
        /// </summary>
        public sealed override async Task<ApplicationManifest> GetApplicationManifestAsync(string id, string version, CancellationToken cancellationToken)
        {
            return await this.FindManifestAsync<ApplicationManifest>(id, version, cancellationToken);
        }

        public sealed override async Task<ModuleManifest> GetModuleManifestAsync(string id, string version, CancellationToken cancellationToken)
        {
            return await this.FindManifestAsync<ModuleManifest>(id, version, cancellationToken);
        }

        #region protected methods
        protected sealed override Task AddOrUpdateManifestAsync(IPackageMetadata packageMetadata, ApplicationManifest manifest, CancellationToken cancellationToken)
        {
            return this.GetManifestBlob(packageMetadata).SerializeToJsonStreamAsync(manifest, cancellationToken);
        }

        protected sealed override Task AddOrUpdateManifestAsync(IPackageMetadata packageMetadata, ModuleManifest manifest, CancellationToken cancellationToken)
        {
            return this.GetManifestBlob(packageMetadata).SerializeToJsonStreamAsync(manifest, cancellationToken);
        }

        protected async Task<bool> GeneratePackageMetadataIfNotExistAsync(IPackageMetadata packageMetadata, bool isPublished, CancellationToken cancellationToken)
        {
            var blob = this.GetPackageMetadataBlob(packageMetadata, isPublished);

            // Returns true only when this call wrote the blob; an existing blob is left untouched
            // and false is returned.
            if (!await blob.ExistsAsync(cancellationToken))
            {
                await blob.SerializeToJsonStreamAsync(packageMetadata, cancellationToken);
                return true;
            }

            return false;
        }

        protected Task<bool> DeleteMetadataIfExistAsync(IPackageMetadata packageMetadata, bool isPublished, CancellationToken cancellationToken)
        {
            // Passes on the flag from DeleteIfExistsAsync, so a missing blob is not an error.
            return this.GetPackageMetadataBlob(packageMetadata, isPublished).DeleteIfExistsAsync(cancellationToken: cancellationToken);
        }

        protected Task<bool> DeleteManifestIfExistAsync(IPackageMetadata packageMetadata, CancellationToken cancellationToken)
        {
            return this.GetManifestBlob(packageMetadata).DeleteIfExistsAsync(cancellationToken: cancellationToken);
        }

        protected ICDBlob GetManifestBlob(IPackageMetadata packageMetadata)
        {
            // Manifest names have no published variant, so the published and unpublished metadata
            // of one package share a single manifest blob.
            string applicationPrefixFilter = packageMetadata.PackageType.IsApplicationPackage() ? ApplicationPrefix : string.Empty;
            // Example: an application package with IdWithVersion "Pkg.1.0" maps to
            // "manifest_application_pkg.1.0.json", any other package type to
            // "manifest_pkg.1.0.json"; a null IdWithVersion interpolates as empty.
            string blobName = $"{ManifestPrefix}{applicationPrefixFilter}{packageMetadata.IdWithVersion?.ToLowerInvariant()}{JsonSuffix}";
            return this.ApsContainers.GetMetadataBlobRef(blobName).Blob;
        }

        protected ICDBlob GetPackageMetadataBlob(IPackageMetadata packageMetadata, bool isPublished)
        {
            var blobNameBuilder = new StringBuilder(MetadataPrefix);

            if (packageMetadata.PackageType.IsApplicationPackage())
            {
                blobNameBuilder.Append(ApplicationPrefix);

                // The published prefix is added only for application packages; for other types
                // isPublished is ignored and both flags name the same blob, e.g.
                // "metadata_pkg.1.0.json".
                if (isPublished)
                {
                    blobNameBuilder.Append(PublishedPrefix);
                }
            }

            // Lowercasing means ids that differ only in case share one blob; a null value appends
            // nothing.
            blobNameBuilder.Append(packageMetadata.IdWithVersion?.ToLowerInvariant());
            blobNameBuilder.Append(JsonSuffix);

            return this.ApsContainers.GetMetadataBlobRef(blobNameBuilder.ToString()).Blob;
        }
        #endregion

        #region private methods
        private async Task<T> FindManifestAsync<T>(string id, string version, CancellationToken cancellationToken)
        {
            try
            {
                var packageMetadata = await this.GetPackageMetadataAsync(id, version, cancellationToken);
                // The blob name depends on the resolved metadata's package type, so the lookup has
                // to finish before the manifest can be located.
                var manifest = await GetManifestBlob(packageMetadata).DeserializeFromJsonStreamAsync<T>(cancellationToken);

                return manifest;
            }
            catch (Exception)
            {
                // Any failure, cancellation included, ends here and yields default(T).
                return await Task.FromResult<T>(default(T));
            }
        }
        #endregion
    }
}
