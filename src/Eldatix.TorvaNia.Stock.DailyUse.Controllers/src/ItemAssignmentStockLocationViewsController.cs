/*
 * Exposes item-assignment stock-location views as a read-only endpoint scoped to the calling
 * device. Both query paths ask the service for the views of the device identified by the request.
 * The by-ids path then keeps only the entities whose Id is in the requested keys. Validation is
 * handed an empty validation service.
 */
using System.Linq;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class ItemAssignmentStockLocationViewsController : ReadOnlyEntityController<ItemAssignmentStockLocationView>
    {
        private readonly IItemAssignmentStockLocationViewService _stockLocationViewService;

        public ItemAssignmentStockLocationViewsController(IItemAssignmentStockLocationViewService entityService)
            : base(entityService, new EmptyValidationService<ItemAssignmentStockLocationView>(), "Get")
        {
            _stockLocationViewService = entityService;
        }

        public override IQueryable<ItemAssignmentStockLocationView> Get(ODataQueryOptions options = null)
        {
            return _stockLocationViewService.Get(Request.GetDeviceId());
        }

        public override IQueryable<ItemAssignmentStockLocationView> GetByIds(ODataActionParameters parameters)
        {
            // The keys go into a hash set so each entity check is a set lookup. A missing "keys"
            // entry throws KeyNotFoundException. A value that is not a string sequence becomes
            // null through "as", and the HashSet constructor then throws.
            var idsHash =
                new System.Collections.Generic.HashSet<string>(
                    parameters["keys"] as System.Collections.Generic.IEnumerable<string>);
            return _stockLocationViewService.Get(Request.GetDeviceId()).Where(entity => idsHash.Contains(entity.Id));
        }
    }
}
