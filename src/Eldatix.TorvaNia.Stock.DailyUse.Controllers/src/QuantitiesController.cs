/*
 * Serves the adjustment list of quantities for one item through a single OData action. It reads
 * the item id from the body and the device id from the request, then returns what the quantities
 * service gives back. The validation service is injected and stored when the controller is built.
 */
using System.Web.Http;
using Microsoft.AspNet.OData;

using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class QuantitiesController : ODataControllerEx
    {
        internal const string ListParameterName = "list";
        internal const string ItemIdParameterName = "itemId";
        internal const string TransactionIdParameterName = "transactionId";
        internal const string PostManyParameterName = "entities";
        internal const string DataContextParameterName = "dataContext";

        private readonly IQuantitiesService _service;
        private readonly IQuantitiesValidationService _validationService;

        public QuantitiesController(
            IQuantitiesService service,
            IQuantitiesValidationService validationService)
        {
            _service = service;
            _validationService = validationService;
        }

        [EnableQuery]
        [HttpPost]
        public IHttpActionResult AdjustmentList([FromBody] ODataActionParameters parameters)
        {
            // An invalid model state ends in a 400 carrying the model state before the service is
            // called.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // itemId is required; a missing key makes the indexer throw, and another type fails
            // the cast.
            string itemId = (string)parameters[ItemIdParameterName];

            return Ok(_service.GetList(itemId, Request.GetDeviceId()));
        }
    }
}
