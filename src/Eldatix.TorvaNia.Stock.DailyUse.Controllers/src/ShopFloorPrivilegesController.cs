/*
 * Returns the shop-floor privileges of the calling user, looked up by the user name and role of
 * the current thread principal.
 */
using System.Threading;
using System.Web.Http;

using Eldatix.TorvaNia.Application.Filters;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public sealed class ShopFloorPrivilegesController : ApiController
    {
        private readonly IShopFloorPrivilegesService _shopFloorPrivilegesService;

        public ShopFloorPrivilegesController(IShopFloorPrivilegesService shopFloorPrivilegesService)
        {
            _shopFloorPrivilegesService = shopFloorPrivilegesService;
        }

        [HttpGet]
        public IHttpActionResult Get()
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Both the user name and the role come from the thread's current principal.
            return Ok(_shopFloorPrivilegesService.Get(Thread.CurrentPrincipal.GetUserName(), Thread.CurrentPrincipal.GetRole()));
        }
    }
}
