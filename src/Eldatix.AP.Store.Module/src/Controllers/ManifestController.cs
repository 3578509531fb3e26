/*
 * Returns application and module manifests looked up by package id and version through the package
 * metadata service. Both actions answer 200 with the manifest, or 404 when the service returns
 * null, through the shared OkOrNotFound helper. The version stays a raw route string, and any
 * parsing or validation of it is left to the service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Eldatix.AP.Store.Module.Attributes;
using Eldatix.AP.Store.Module.Metadata;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Deployment.Contract.Module;

namespace Eldatix.AP.Store.Module.Controllers
{
	[RoutePrefix("manifest")]
	public sealed class ManifestController : ApiController
	{
		private readonly IPackageMetadataService _packageMetadataService;
		
		public ManifestController(IPackageMetadataService packageMetadataService)
		{
			if (packageMetadataService == null)
			{
				throw new ArgumentNullException(nameof(packageMetadataService));
			}
			
			_packageMetadataService = packageMetadataService;
		}

		[UsedByADS]
		[UsedByCDManager]
		[HttpGet]
		[Route("application/{id}/{version}")]
		[ResponseType(typeof(ApplicationManifest))]
		public async Task<IHttpActionResult> FindApplicationManifestAsync(string id, string version, CancellationToken cancellationToken)
		{
			// Id and version come straight from the route segments, unchanged.
			var result = await _packageMetadataService.GetApplicationManifestAsync(id, version, cancellationToken);
			return OkOrNotFound(result);
		}

		[UsedByADS]
		[UsedByCDManager]
		[HttpGet]
		[Route("module/{id}/{version}")]
		[ResponseType(typeof(ModuleManifest))]
		public async Task<IHttpActionResult> FindModuleManifestAsync(string id, string version, CancellationToken cancellationToken)
		{
			var result = await _packageMetadataService.GetModuleManifestAsync(id, version, cancellationToken);
			return OkOrNotFound(result);
		}

		/// <summary>
		/// For a value type T the null check is never true, so such a result would always be
		/// answered with 200.
		/// </summary>
		private IHttpActionResult OkOrNotFound<T>(T instance)
		{
			if (instance == null)
			{
				return NotFound();
			}

			return Ok(instance);
		}
	}
}
