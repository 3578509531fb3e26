using System.Web.Http;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;

namespace Eldatix.TorvaNia.Integration.Accessories.Module
{
    /// <summary>
    /// The update state that the shop-floor interface's Home page reads (its BackendClient).
    /// </summary>
    [RoutePrefix("AccessoriesIntegration/Updates")]
    public class UpdatesController : ApiController
    {
        private readonly IUpdateService _updateService;

        public UpdatesController(IUpdateService updateService)
        {
            _updateService = updateService;
        }

        [HttpGet]
        [Route("UpdateAvailable")]
        public IHttpActionResult UpdateAvailable()
        {
            return Ok(new { _updateService.IsUpdateAvailable });
        }
    }
}
