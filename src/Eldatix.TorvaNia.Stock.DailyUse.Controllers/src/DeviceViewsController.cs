/*
 * Publishes device information views over OData. Both actions return unmaterialized queries, so
 * EnableQuery applies the request's filtering, sorting and paging to them.
 */
using System.Linq;
using System.Web.Http;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Configuration;
using Microsoft.AspNet.OData;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class DeviceViewsController : ODataController
    {
        private readonly IDeviceViewService _service;

        public DeviceViewsController(IDeviceViewService service)
        {
            _service = service;
        }

        [HttpGet]
        [EnableQuery]
        public IQueryable<DeviceInfoView> Get()
        {
            ModelState.ThrowIfNotValid();

            return _service.GetDevicesView();
        }
        
        /// <summary>
        /// Returns the same view type as Get, but the rows come from the service's identity profile
        /// query instead of the device list.
        /// </summary>
        [HttpGet]
        [EnableQuery]
        public IQueryable<DeviceInfoView> IdentityProfiles()
        {
            ModelState.ThrowIfNotValid();

            return _service.GetIdentityProfiles();
        }
    }
}
