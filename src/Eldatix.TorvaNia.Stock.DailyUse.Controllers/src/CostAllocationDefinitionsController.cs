/*
 * Serves cost allocation definitions read-only through ReadOnlyEntityController and adds a POST
 * action that returns definition views which OData query options can filter.
 */
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class CostAllocationDefinitionsController : ReadOnlyEntityController<CostAllocationDefinition>
    {
        private readonly IDailyUseCostAllocationDefinitionService _service;

        public CostAllocationDefinitionsController(IDailyUseCostAllocationDefinitionService service)
            : base(service, new EmptyValidationService<CostAllocationDefinition>(), "GetShopFloorInterface")
        {
            // Kept as the daily-use interface type so that GetViews can be called on it.
            _service = service;
        }
        
        /// <summary>
        /// The action parameters are never read; EnableQuery applies any OData query options in the
        /// request to the returned IQueryable.
        /// </summary>
        [EnableQuery]
        [HttpPost]
        public IQueryable<CostAllocationDefinitionView> GetViews(ODataActionParameters parameters)
        {
            return _service.GetViews();
        }
    }
}
