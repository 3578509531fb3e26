/*
 * Serves read-only OData queries over hardware stock location views, always scoped to the device
 * id taken from the request. Both actions pass that id to the view service, and EnableQuery
 * applies options such as $filter or $select to the result.
 */
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class StockLocationViewsController : ODataController
    {
        private readonly IStockLocationViewService _service;

        public StockLocationViewsController(IStockLocationViewService service)
        {
            _service = service;
        }

        [HttpGet]
        [EnableQuery]
        public HardwareStockLocationView Get([FromODataUri] string key)
        {
            // The key, bound by FromODataUri, is passed together with the device id rather than on
            // its own.
            return _service.GetStockLocationView(Request.GetDeviceId(), key);
        }

        [HttpGet]
        [EnableQuery]
        public IQueryable<HardwareStockLocationView> Get(ODataQueryOptions options = null)
        {
            return _service.Get(Request.GetDeviceId());
        }
    }
}
