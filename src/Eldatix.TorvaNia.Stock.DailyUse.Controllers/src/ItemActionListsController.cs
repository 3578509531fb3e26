/*
 * Exposes device-scoped item action lists as OData functions and actions. These are service and
 * calibration pick lists, transfer lists, action lists for a given item, and whether that item has
 * active orders. Each call passes the device id from the request to the item action list service.
 * Transfer lists are returned only after a validation check passes.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;


namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class ItemActionListsController : ODataController
    {
        /// <summary>
        /// Name of the action parameter that carries the item id.
        /// </summary>
        public const string ItemIdParameterName = "itemId";

        private readonly IItemActionListService _service;
        private readonly IItemActionListValidationService _validationService;

        public ItemActionListsController(IItemActionListService service,IItemActionListValidationService validationService)
        {
            _service = service;
            _validationService = validationService;
        }

        [EnableQuery]
        public IQueryable<ServiceListPickView> GetServiceCalibrationListViews()
        {
            return _service.GetServiceCalibrationListViews(Request.GetDeviceId());
        }

        [EnableQuery]
        public IQueryable<TransferListPickView> GetTransferListViews()
        {
            // The method returns a query rather than an action result, so a critical validation
            // outcome is reported by throwing an HttpResponseException that carries a 400 status
            // and the validation text.
            var transferListValidation =
                _validationService.ValidateBeforeGetTransferListViews();
            if (transferListValidation.IsCritical)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(transferListValidation.ToString())
                });
            }

            return _service.GetTransferListViews(Request.GetDeviceId());
        }

        [HttpPost]
        [EnableQuery]
        public IQueryable<ItemActionListQuantityView> GetItemActionListViewsByItemId([FromBody] ODataActionParameters parameters)
        {
            // The null-conditional call turns a null parameter value into a null item id, which is
            // passed on to the service as it is.
            var itemId = parameters[ItemIdParameterName]?.ToString();
            

            return _service.GetItemActionListViewsByItemIdAndAvailableQuantity(itemId, Request.GetDeviceId());
        }

        [HttpPost]
        [EnableQuery]
        public bool IsActiveOrderForItem([FromBody] ODataActionParameters parameters)
        {
            var itemId = parameters[ItemIdParameterName]?.ToString();


            // Answers true as soon as the service's query for active orders on this item and
            // device has any element.
            return _service.GetActiveOrdersForItem(itemId, Request.GetDeviceId()).Any();
        }
    }
}
