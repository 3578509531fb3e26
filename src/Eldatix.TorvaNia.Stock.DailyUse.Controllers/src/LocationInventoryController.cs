/*
 * Records a location inventory count that a device posts for one item at one stock location. The
 * action first works out which item-location assignment the count belongs to and validates that
 * assignment. It then creates an inventory record through the inventory service. Next it converts
 * the posted count into an item assignment, validates it and adds it under the same device, user
 * and transaction id. Either failed validation returns a 400, but a failure at the second check
 * comes after the inventory record has already been created.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    using System.Linq;
    using System.Threading;
    using System.Web;
    using System.Web.Http;

    using Application.Extensions;
    using Application.Security;

    using Contracts.DailyUse.Services;
    using Contracts.Services;
    using Contracts.Validation;
    using Contracts.Views;

    using Domain.Model.Lookups;

    using Security;

    using LocationInventoryService = Eldatix.TorvaNia.Stock.Services.DailyUse.LocationInventoryService;

    public class LocationInventoryController : Microsoft.AspNet.OData.ODataController
    {
        /// <summary>
        /// Parameter names shared as internal constants with other code in this assembly.
        /// </summary>
        internal const string ItemIdParameterName            = "itemId";
        internal const string LocationIdParameterName        = "locationId";
        internal const string TransactionIdParameterName     = "transactionId";

        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IInventoryTransformationService        _inventoryTransformationService;
        private readonly ILocationInventoryService              _inventoryService;

        private readonly ILocationInventoryValidationService _validationService;

        public LocationInventoryController(ILocationInventoryService             inventoryService
                                         , ILocationInventoryValidationService   validationService
                                         , IDailyUseItemLocationAssignmentService itemLocationAssignmentService
                                         , IInventoryTransformationService      inventoryTransformationService)
        {
            _inventoryService = inventoryService;

            _validationService = validationService;

            _dailyUseItemLocationAssignmentService = itemLocationAssignmentService;
            _inventoryTransformationService        = inventoryTransformationService;
        }

        [HttpPost]
        public IHttpActionResult Post(ItemLocationInventory locationInventory)
        {
            // Authorization is checked before model validation, so a caller without the privilege
            // is refused even when the body is malformed.
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.ExecuteTransactions.ToString()
                                               , new[] { "Inventory" });

            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            var deviceId = Request.GetDeviceId();

            // Loads this device's assignments for the posted item, keeps only those at the posted
            // stock location, and projects each one to its id and rule.
            var itemLocationAssignmentsIds = _dailyUseItemLocationAssignmentService
                                            .GetEntitiesViews(deviceId, new[] { locationInventory.ItemId }, false, true, true)
                                            .Where(x => x.LocationId == locationInventory.StockLocationId)
                                            .Select(x => new { x.Id, x.Rule })
                                            .ToArray();

            // With exactly one match, its id is used whatever its rule. Otherwise the first match
            // whose rule equals the posted LocationRule is used, and no match yields null.
            // Example: rules A and B at the location with LocationRule B picks B's id, while a
            // single assignment with rule A is picked even if B was posted.
            var itemLocationAssignmentId = itemLocationAssignmentsIds.Length == 1
                                           ? itemLocationAssignmentsIds[0].Id
                                           : itemLocationAssignmentsIds
                                            .FirstOrDefault(x => x.Rule == locationInventory.LocationRule)
                                            ?.Id;

            // A null id is passed as a null array rather than an array holding null, so the
            // validator decides how a missing assignment is reported.
            var hasValidLocationAssignment = _validationService.ValidateBeforeCreate(deviceId
                                                                                   , itemLocationAssignmentId != null
                                                                                     ? new[] { itemLocationAssignmentId }
                                                                                     : null);

            if (hasValidLocationAssignment.IsCritical)
                return BadRequest(hasValidLocationAssignment.ToString());

            var locationInventoryView = _inventoryService.Create(
                                                                 itemLocationAssignmentId
                                                               , deviceId
                                                               , Thread.CurrentPrincipal.GetUserName()
                                                               , locationInventory.TransactionId);

            // The new record's id is copied onto the posted model before conversion, so the client
            // inventory item built from it carries that id.
            locationInventory.Id = locationInventoryView.Id;

            var itemAssignment = _inventoryTransformationService
                                .Transform(new[] { LocationInventoryService.ToClientInventoryItem(locationInventory) })
                                .First();

            // Stamps the resolved assignment id, possibly null, onto the transformed item so that
            // validation and Add see the same assignment that Create used.
            itemAssignment.ItemLocationAssignmentId = itemLocationAssignmentId;

            var hasValidItemAssignment = _validationService.ValidateBeforeAdd(itemAssignment);

            if (hasValidItemAssignment.IsCritical)
                return BadRequest(hasValidItemAssignment.ToString());

            // Add uses the same device, user and transaction id as Create, which ties both writes
            // to one transaction. Its result is what the client receives.
            var clientItemAssignment = _inventoryService.Add(
                                                             itemAssignment
                                                           , deviceId
                                                           , Thread.CurrentPrincipal.GetUserName()
                                                           , locationInventory.TransactionId);

            return Ok(clientItemAssignment);
        }
    }
}
