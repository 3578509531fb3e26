/*
 * Serves package files under "package/{filename}" for HEAD, GET, PUT and DELETE. Each action turns
 * the filename into a blob reference through ApsContainers.GetNupkgsBlobRef and hands it to the
 * matching BlobTrackingController base method. The protected overrides pass blob creation and
 * deletion to the package metadata service, which keeps metadata in step with the stored files.
 * They also record downloads through the tracking service. Only Put and Delete carry
 * CustomAuthorize.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Eldatix.AP.RESTServer.Infrastructure.CDStorage;
using Eldatix.AP.Store.Module.Attributes;
using Eldatix.AP.Store.Module.Filters;
using Eldatix.AP.Store.Module.Metadata;
using Eldatix.AP.Store.Module.Storage;
using Eldatix.CD.Storage.Blob;
using Eldatix.AP.Store.Module.Tracking.Models;
using Eldatix.AP.Store.Module.Tracking.Services;
using Eldatix.CD.Deployment.Contract;

namespace Eldatix.AP.Store.Module.Controllers
{
    [RoutePrefix("package")]
    public sealed class PackageController : BlobTrackingController
    {
        private readonly ApsContainers _apsContainers;
        private readonly IPackageMetadataService _packageMetadataService;

        public PackageController(
            ApsContainers apsContainers, 
            IPackageMetadataService packageMetadataService,
            ITrackingService trackingService)
                : base(trackingService)
        {
            // The constructor checks its dependencies so that a missing one fails when the
            // controller is built, not on a later request; trackingService is passed to the base
            // class without a check here.
            if (apsContainers == null)
            {
                throw new ArgumentNullException(nameof(apsContainers));
            }
            if (packageMetadataService == null)
            {
                throw new ArgumentNullException(nameof(packageMetadataService));
            }

            _apsContainers = apsContainers;
            _packageMetadataService = packageMetadataService;
        }
        [UsedByADS]
        [UsedByCDManager]
        [HttpHead]
        [Route("{filename}")]
        public Task<IHttpActionResult> Head(string filename, CancellationToken cancellationToken)
        {
            return Head(
                GetBlobReference(filename),
                null,
                cancellationToken);
        }

        [UsedByADS]
        [UsedByCDManager]
        [HttpGet]
        [Route("{filename}")]
        public Task<IHttpActionResult> Get(string filename, CancellationToken cancellationToken)
        {
            return Get(
                GetBlobReference(filename),
                null,
                null,
                cancellationToken);
        }

        [UsedByADS]
        [CustomAuthorize]
        [HttpDelete]
        [Route("{filename}")]
        public Task<IHttpActionResult> Delete(string filename, CancellationToken cancellationToken)
        {
            return Delete(
                GetBlobReference(filename),
                cancellationToken);
        }

        [UsedByADS]
        [CustomAuthorize]
        [HttpPut]
        [Route("{filename}")]
        public Task<IHttpActionResult> Put(string filename, CancellationToken cancellationToken)
        {
            // Unlike the other actions, Put passes the raw filename to the base method along with
            // the blob reference.
            return Put(
                GetBlobReference(filename),
                filename,
                null,
                cancellationToken);
        }

        /// <summary>
        /// All four routes resolve their filename here, so every action works on the blob returned
        /// by GetNupkgsBlobRef. The name is passed through unchanged.
        /// </summary>
        private BlobRef GetBlobReference(string blobName)
        {
            return _apsContainers.GetNupkgsBlobRef(blobName);
        }

        /// <summary>
        /// Only the blob reference goes to the metadata service; the service works out the package
        /// details from the blob itself.
        /// </summary>
        protected override async Task OnBlobCreatedAsync(ICDBlob blobReference, string fileNameToStoreInMetadata, CancellationToken cancellationToken)
        {
            await _packageMetadataService.OnPackageBlobAddedAsync(blobReference, cancellationToken);
        }

        protected override async Task OnBlobDeletedAsync(ICDBlob blobReference, CancellationToken cancellationToken)
        {
            await _packageMetadataService.OnPackageBlobDeletedAsync(blobReference, cancellationToken);
        }

        /// <summary>
        /// The metadata lookup uses CancellationToken.None, so this lookup cannot be cancelled. If
        /// no metadata matches the filename, nothing is tracked.
        /// </summary>
        protected override async Task TrackDownloadAsync(string filename)
        {
            var downloadData = new PackageDownloadTrackingData(filename);
            var packageMetadata = await _packageMetadataService.GetPackageMetadataByFileNameAsync(
                filename,
                CancellationToken.None);

            if (packageMetadata != null)
            {
                    downloadData.PackageId = packageMetadata.Id;
                    // A metadata entry with a null Version is still tracked, with PackageVersion
                    // left null.
                    downloadData.PackageVersion = packageMetadata.Version?.ToString();
                
                await TrackingService.Track(Request, downloadData);
            }
        }
    }
}
