using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Infrastructure;
using System.Net.Http;
using System.Web.Http;
using System.Web.OData;
using System.Web.OData.Routing;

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
