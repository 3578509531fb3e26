/*
 * Exposes the inherited lookup endpoints for this module, passing the injected lookup repository
 * straight to LookupsController, and adds no behaviour of its own.
 */
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Infrastructure;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class StockLookupsController : LookupsController
    {
        public StockLookupsController(ILookupRepository repository)
            : base(repository)
        {
        }
    }
}
