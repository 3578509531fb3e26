/*
 * Serves one fixed installer blob under the installer route: its metadata, a download, a HEAD
 * probe, and, behind CustomAuthorize, upload and delete. Every blob action targets the single
 * reference from ApsContainers, so no route picks which blob is used. The base class's create and
 * delete hooks keep the installer metadata service in step with the blob. Downloads, misses and
 * not-modified answers are tracked as DownloadTrackingData through the inherited tracking hooks.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Eldatix.AP.RESTServer.Infrastructure.CDStorage.Controllers;
using Eldatix.AP.Store.Module.Attributes;
using Eldatix.AP.Store.Module.Contracts;
using Eldatix.AP.Store.Module.Filters;
using Eldatix.AP.Store.Module.Metadata;
using Eldatix.AP.Store.Module.Storage;
using Eldatix.AP.Store.Module.Tracking.Models;
using Eldatix.AP.Store.Module.Tracking.Services;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.AP.Store.Module.Controllers
{
	[RoutePrefix("installer")]
	public sealed class InstallerController : BlobTrackingController
	{
		private readonly ApsContainers _apsContainers;
		private readonly IInstallerMetadataService _installerMetadataService;

		/// <summary>
		/// All three dependencies are required; the tracking service is null-checked by the base
		/// constructor.
		/// </summary>
		public InstallerController(ApsContainers apsContainers, IInstallerMetadataService installerMetadataService, ITrackingService trackingService)
			: base(trackingService)
		{
			if (apsContainers == null)
			{
				throw new ArgumentNullException(nameof(apsContainers));
			}
			if (installerMetadataService == null)
			{
				throw new ArgumentNullException(nameof(installerMetadataService));
			}

			_apsContainers = apsContainers;
			_installerMetadataService = installerMetadataService;
		}

		[UsedByADS]
		[HttpGet]
		[Route("metadata")]
		[ResponseType(typeof(IInstallerMetadata))]
		public async Task<IHttpActionResult> GetMetadata(CancellationToken cancellationToken)
		{
			// Metadata is read from the metadata service, not from the blob, so it reflects what
			// the upload and delete hooks last recorded.
			var result = await _installerMetadataService.GetInstallerMetadataAsync(cancellationToken);
			return OkOrNotFound(result);
		}

		[UsedByADS]
		[HttpGet]
		[Route("")]
		[ResponseType(typeof(IInstallerMetadata))]
		public Task<IHttpActionResult> Get(CancellationToken cancellationToken)
		{
			// The route takes no file name because the blob reference is always the same installer
			// blob.
			return Get(_apsContainers.GetInstallerBlobRef(), null, null, cancellationToken);
		}

		[UsedByADS]
		[HttpHead]
		[Route("")]
		[ResponseType(typeof(IInstallerMetadata))]
		public Task<IHttpActionResult> Head(CancellationToken cancellationToken)
		{
			return Head(_apsContainers.GetInstallerBlobRef(), null, cancellationToken);
		}
		
		[UsedByADS]
		[CustomAuthorize]
		[HttpDelete]
		[Route("")]
		public Task<IHttpActionResult> Delete(CancellationToken cancellationToken)
		{
			// A delete leads to OnBlobDeletedAsync, which also drops the metadata record.
			return Delete(_apsContainers.GetInstallerBlobRef(), cancellationToken);
		}

		[UsedByADS]
		[CustomAuthorize]
		[HttpPut]
		[Route("{filename}")]
		public Task<IHttpActionResult> Put(string filename, CancellationToken cancellationToken)
		{
			// The route's filename does not choose the storage location; the blob reference stays
			// fixed, and only the name is passed on to the base upload.
			return Put(_apsContainers.GetInstallerBlobRef(), filename, null, cancellationToken);
		}

		/// <summary>
		/// Only the file name is written to installer metadata; the blob reference is not read.
		/// </summary>
		protected override async Task OnBlobCreatedAsync(ICDBlob blobReference, string fileNameToStoreInMetadata, CancellationToken cancellationToken)
		{
			await _installerMetadataService.AddInstallerMetadataAsync(fileNameToStoreInMetadata, cancellationToken);
		}

		protected override async Task OnBlobDeletedAsync(ICDBlob blobReference, CancellationToken cancellationToken)
		{
			// No name is needed because there is only one installer record to remove.
			await _installerMetadataService.DeleteInstallerMetadataAsync(cancellationToken);
		}

		protected override async Task TrackDownloadAsync(string fileName)
		{
			var data = new DownloadTrackingData(fileName);
			// Request is the controller's current HTTP request, so the tracking record is tied to
			// the caller of this download.
			await TrackingService.Track(Request, data);
		}
	}
}
