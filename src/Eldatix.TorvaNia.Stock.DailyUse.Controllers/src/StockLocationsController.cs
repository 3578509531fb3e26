/*
 * Handles stock location entities through the shared daily-use entity controller and adds an OData
 * action that lists the locations available for recycling on the calling device. That action
 * checks model state, then the return privilege, then a pre-validation, stopping at the first that
 * fails, before asking the service for the list.
 */
using Newtonsoft.Json.Linq;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class StockLocationsController : DailyUseEntityController<DailyUseStockLocation, Eldatix.TorvaNia.Stock.StockLocation, StockLocationView>
    {
        /// <summary>
        /// Both casts assume the base's ValidationService and Service are the daily-use objects
        /// handed to it by the constructor below. Any other implementation there would throw
        /// InvalidCastException on first use.
        /// </summary>
        private IDailyUseStockLocationValidationService DailyUseValidationService => (IDailyUseStockLocationValidationService)ValidationService;
        private IDailyUseStockLocationService DailyUseService => (IDailyUseStockLocationService)Service;

        public StockLocationsController(
            IDailyUseStockLocationService dailyUseStockLocationService,
            IDailyUseStockLocationValidationService validation,
            IStockLocationService stockLocationService)
            : base(dailyUseStockLocationService, validation, stockLocationService)
        {
        }

        public override IHttpActionResult Post([FromBody] StockLocationView entity)
        {
            return base.Post(entity);
        }

        [HttpPost]
        public IHttpActionResult LocationsForRecycleList(ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
                throw new HttpResponseException(
                        new HttpResponseMessage(HttpStatusCode.BadRequest)
                        {
                            Content = new StringContent(ModelState.ToString())
                        });

            // A caller without the privilege receives 204, the same answer as an empty result,
            // rather than a forbidden status.
            if (!Request.CheckAccess(PrivilegeCode.LocationForRecycleViewList.ToString(), "Return"))
                return StatusCode(HttpStatusCode.NoContent);

            var validationReuslt = DailyUseValidationService.ValidateBeforeGetLocationsForRecycle(Request.GetDeviceId());
            // Only critical results stop the request; non-critical ones let it go on to the
            // lookup.
            if (validationReuslt.IsCritical)
                return this.BadRequest(validationReuslt.ToString());

            var locations = DailyUseService.GetLocationsForRecycle(Request.GetDeviceId());

            // Only null maps to 204; an empty collection is still returned with 200.
            if (locations != null)
                return this.Ok(locations);

            return StatusCode(HttpStatusCode.NoContent);
        }
    }
}
