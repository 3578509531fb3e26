/*
 * Returns the settings record from the read-only settings service as a single object.
 */
using System.Linq;
using System.Web.Http;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class SettingsController : ApiController
    {
        private readonly IReadOnlySettingsService _readOnlySettingsService;

        public SettingsController(IReadOnlySettingsService readOnlySettingsService)
        {
            _readOnlySettingsService = readOnlySettingsService;
        }

        [HttpGet]
        public IHttpActionResult Get()
        {
            // SingleOrDefault gives 200 with a null body when there is no settings row and throws
            // when there is more than one.
            return Ok(_readOnlySettingsService.Get().SingleOrDefault());
        }
    }
}
