/*
 * Keeps a single JSON metadata record for the installer blob in CD storage, reading and writing it
 * directly on every call with no caching. Adding builds the record from the installer blob through
 * the base class's CreateMetadataAsync and serializes it to the metadata blob. Getting
 * deserializes that same blob, and deleting removes it.
 */
using System.Threading;
using System.Threading.Tasks;
using Eldatix.AP.Store.Module.Contracts;
using Eldatix.AP.Store.Module.Storage;
using Eldatix.CD.Storage.Client.Extensions;

namespace Eldatix.AP.Store.Module.Metadata.CDStorage
{
    internal class InstallerMetadataServiceCdStorageNoCache : InstallerMetadataServiceBase
    {
        private readonly ApsContainers _apsContainers;

        public InstallerMetadataServiceCdStorageNoCache(ApsContainers apsContainers)
        {
            _apsContainers = apsContainers;
        }


        public override async Task AddInstallerMetadataAsync(string originalFileName, CancellationToken cancellationToken)
        {
            var installerBlobRef = _apsContainers.GetInstallerBlobRef();
            // The installer blob is resolved first because the metadata is built from that blob,
            // so the installer must already be stored when this runs.
            var metadata = await CreateMetadataAsync(installerBlobRef.Blob, originalFileName, cancellationToken);
            await _apsContainers.GetInstallerMetadataBlobRef().Blob.SerializeToJsonStreamAsync(metadata, cancellationToken);
        }

        public override async Task DeleteInstallerMetadataAsync(CancellationToken cancellationToken)
        {
            // Deleting when no metadata blob exists is not an error because DeleteIfExistsAsync is
            // used, and the installer blob itself is left alone.
            await _apsContainers.GetInstallerMetadataBlobRef().Blob.DeleteIfExistsAsync(null, cancellationToken);
        }

        public override Task<IInstallerMetadata> GetInstallerMetadataAsync(CancellationToken cancellationToken)
        {
            return _apsContainers.GetInstallerMetadataBlobRef().Blob.DeserializeFromJsonStreamAsync<IInstallerMetadata>(cancellationToken);
        }
    }
}
