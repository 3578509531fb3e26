/*
 * Exposes package metadata over HTTP under the "packagemetadata" route prefix, handing every
 * lookup and publish change to the injected metadata service. The read endpoints return the full
 * list, the latest applications, or a single package found by file name or by id with optional
 * version bounds. The four PATCH endpoints first look up the package and answer 404 when it is
 * absent, then set its published flag to true or false through one shared service call.
 * Single-item reads go through OkOrNotFound, so a null result becomes 404 rather than an empty
 * 200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Eldatix.AP.Store.Module.Attributes;
using Eldatix.AP.Store.Module.Filters;
using Eldatix.AP.Store.Module.Metadata;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.AP.Store.Module.Controllers
{
    [RoutePrefix("packagemetadata")]
    public sealed class PackageMetadataController : ApiController
    {
        /// <summary>
        /// Assigned only in the constructor and checked for null there, so every action can use it
        /// without a null check.
        /// </summary>
        private readonly IPackageMetadataService _packageMetadataService;

        public PackageMetadataController(
            IPackageMetadataService packageMetadataService)
        {
            if (packageMetadataService == null)
            {
                throw new ArgumentNullException(nameof(packageMetadataService));
            }

            _packageMetadataService = packageMetadataService;
        }

        [UsedByADS]
        [HttpGet]
        [ResponseType(typeof(List<IPackageMetadata>))]
        [Route("")]
        public async Task<IHttpActionResult> GetAsync(CancellationToken cancellationToken)
        {
            var packageMetadatas = await _packageMetadataService.GetPackageMetadataAsync(cancellationToken);

            return Ok(packageMetadatas);
        }

        [UsedByCDManager]
        [HttpGet]
        [ResponseType(typeof(List<IPackageMetadata>))]
        [Route("applications/latest")]
        public async Task<IHttpActionResult> GetLatestApplicationsAsync(CancellationToken cancellationToken)
        {
            var packageMetadatas = await _packageMetadataService.GetPackageMetadataOfLatestApplicationsAsync(cancellationToken);

            return Ok(packageMetadatas);
        }

        [UsedByCDManager]
        [HttpGet]
        [ResponseType(typeof(IPackageMetadata))]
        [Route("find/{id}")]
        public Task<IHttpActionResult> FindAsync(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Passing null for both bounds disables version filtering, so this route returns the
            // highest version available for the id.
            return DoFindAsync(id, null, null, cancellationToken);
        }

        [HttpGet]
        [ResponseType(typeof(IPackageMetadata))]
        [Route("find/{id}/{minversion}")]
        public Task<IHttpActionResult> FindAsync(string id, string minversion, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only a lower bound applies here, so the result is the highest version at or above
            // minversion.
            return DoFindAsync(id, minversion, null, cancellationToken);
        }

        [UsedByCDManager]
        [HttpGet]
        [ResponseType(typeof(IPackageMetadata))]
        [Route("find/{id}/{minversion}/{maxversion}")]
        public Task<IHttpActionResult> FindAsync(string id, string minversion, string maxversion, CancellationToken cancellationToken = default(CancellationToken))
        {
            return DoFindAsync(id, minversion, maxversion, cancellationToken);
        }

        [UsedByADS]
        [HttpGet]
        [ResponseType(typeof(IPackageMetadata))]
        [Route("findbyfilename/{fileName}")]
        public async Task<IHttpActionResult> FindByFileNameAsync(string fileName, CancellationToken cancellationToken)
        {
            var packageMetadata = await _packageMetadataService.GetPackageMetadataByFileNameAsync(fileName, cancellationToken);

            return OkOrNotFound(packageMetadata);
        }

        [UsedByADS]
        [CustomAuthorize]
        [HttpPatch]
        [Route("publish/{fileName}")]
        public async Task<IHttpActionResult> PublishPackageByFileNameAsync(string fileName, CancellationToken cancellationToken)
        {
            // The package must be resolved from the file name first, because the publish call
            // takes the metadata object rather than the name.
            var packageMetadata = await _packageMetadataService.GetPackageMetadataByFileNameAsync(fileName, cancellationToken);

            if (packageMetadata == null)
            {
                return NotFound();
            }

            // The same service call serves both publish and unpublish; true here marks the package
            // as published.
            await _packageMetadataService.PublishPackageMetadataAsync(packageMetadata, true, cancellationToken);

            return Ok();
        }

        [UsedByADS]
        [CustomAuthorize]
        [HttpPatch]
        [Route("unpublish/{fileName}")]
        public async Task<IHttpActionResult> UnPublishPackageByFileNameAsync(string fileName, CancellationToken cancellationToken)
        {
            var packageMetadata = await _packageMetadataService.GetPackageMetadataByFileNameAsync(fileName, cancellationToken);

            if (packageMetadata == null)
            {
                return NotFound();
            }

            // False clears the published flag that the publish route sets.
            await _packageMetadataService.PublishPackageMetadataAsync(packageMetadata, false, cancellationToken);

            return Ok();
        }

        [UsedByADS]
        [CustomAuthorize]
        [HttpPatch]
        [Route("publish/{id}/{version}")]
        public async Task<IHttpActionResult> PublishPackageAsync(string id, string version, CancellationToken cancellationToken)
        {
            // The version string goes to the service unparsed, unlike the find routes, which parse
            // bounds into Version objects before comparing.
            var packageMetadata = await _packageMetadataService.GetPackageMetadataAsync(id, version, cancellationToken);

            if (packageMetadata == null)
            {
                return NotFound();
            }

            await _packageMetadataService.PublishPackageMetadataAsync(packageMetadata, true, cancellationToken);

            return Ok();
        }

        [UsedByADS]
        [CustomAuthorize]
        [HttpPatch]
        [Route("unpublish/{id}/{version}")]
        public async Task<IHttpActionResult> UnPublishPackageAsync(string id, string version, CancellationToken cancellationToken)
        {
            var packageMetadata = await _packageMetadataService.GetPackageMetadataAsync(id, version, cancellationToken);

            if (packageMetadata == null)
            {
                return NotFound();
            }

            await _packageMetadataService.PublishPackageMetadataAsync(packageMetadata, false, cancellationToken);

            return Ok();
        }

        private Task<IHttpActionResult> DoFindAsync(string id, string minVersionString, string maxVersionString, CancellationToken cancellationToken)
        {

            // Task.Run runs the lookup on the thread pool with the request's token. If the token
            // is already cancelled, the task ends as cancelled. A malformed version string throws
            // inside the task and surfaces when the caller awaits it.
            return Task.Run<IHttpActionResult>(
                async () => {
                    Version minVersion = ParseVersion(minVersionString);
                    Version maxVersion = ParseVersion(maxVersionString);

                    IPackageMetadata packageMetadata = null;
                    var packages = await _packageMetadataService.GetPackageMetadataAsync(id, cancellationToken);
                    // An empty list leaves packageMetadata null, which OkOrNotFound turns into a
                    // 404.
                    if (packages.Any())
                    {
                        // Both bounds are inclusive and the highest remaining version wins. For
                        // example, with versions 1.0, 1.2 and 2.0 and bounds 1.1 to 1.9, only 1.2
                        // passes. If no version falls inside the bounds, FirstOrDefault yields
                        // null and the route answers 404.
                        packageMetadata = packages.Where(i => minVersion == null || i.Version >= minVersion)
                                           .Where(i => maxVersion == null || i.Version <= maxVersion)
                                           .OrderByDescending(i => i.Version).FirstOrDefault();
                    }

                    return OkOrNotFound(packageMetadata);
                }, cancellationToken);
        }

        private Version ParseVersion(string versionString)
        {
            // A null or empty string means the bound is absent and returns null. Text such as
            // "1.2" parses, while non-numeric text makes Version.Parse throw.
            if (!string.IsNullOrEmpty(versionString))
            {
                return Version.Parse(versionString);
            }

            return null;
        }

        /// <summary>
        /// A null instance becomes a 404 with no body; anything else is returned as 200 with the
        /// instance serialized as the body.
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
