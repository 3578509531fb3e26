/*
 * Serves cost allocation instances read-only through ReadOnlyEntityController, passing the
 * instance service, an EmptyValidationService for the type and the action name
 * "GetShopFloorInterface" to the base constructor.
 */
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class CostAllocationInstancesController : ReadOnlyEntityController<CostAllocationInstance>
    {
        public CostAllocationInstancesController(ICostAllocationInstanceService service)
            : base(service, new EmptyValidationService<CostAllocationInstance>(), "GetShopFloorInterface")
        {
        }
    }
}
