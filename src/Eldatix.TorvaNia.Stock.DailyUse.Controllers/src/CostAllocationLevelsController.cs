/*
 * Serves cost allocation levels read-only, narrowing the base query to the cost allocation set
 * that is active for the calling device.
 */
using System.Linq;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class CostAllocationLevelsController : ReadOnlyEntityController<CostAllocationLevel>
    {
        private readonly IDeviceViewService _deviceView;

        public CostAllocationLevelsController(ICostAllocationLevelService service, IDeviceViewService deviceView)
            : base(service, new EmptyValidationService<CostAllocationLevel>(),"GetShopFloorInterface")
        {
            _deviceView = deviceView;
        }

        public override IQueryable<CostAllocationLevel> Get(ODataQueryOptions options = null)
        {
            // The active set is looked up once per request, before any level is filtered.
            var setId = _deviceView.GetActiveCASet(Request.GetDeviceId());

            // The filter is added on top of whatever the base query returns, so for a device whose
            // active set is S only levels with SetId equal to S come back.
            return base.Get(options).Where(x => x.SetId == setId);
        }
    }
}
