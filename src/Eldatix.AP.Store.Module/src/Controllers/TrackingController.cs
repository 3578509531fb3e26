/*
 * Accepts installation summaries posted to tracking/installationsummary and passes them, with the
 * current request, to the tracking service, answering 200 once tracking finishes.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.AP.Store.Module.Tracking.Services;

namespace Eldatix.AP.Store.Module.Controllers
{
	[RoutePrefix("tracking")]
	public sealed class TrackingController : ApiController
	{
		private readonly ITrackingService _trackingService;

		public TrackingController(ITrackingService trackingService)
		{
			_trackingService = trackingService;
		}

		[HttpPost]
		[Route("installationsummary")]
		public async Task<IHttpActionResult> TrackInstallationSummaryAsync(
			[FromBody] InstallationSummaryTrackingData installationSummary,
			CancellationToken cancellationToken)
		{
			// A failure here reaches the caller, unlike download tracking, where errors are only
			// logged.
			await _trackingService.Track(Request, installationSummary);
			return Ok();
		}
	}
}
