/*
 * Serves the items counted in an inventory on the requesting device, converting between client
 * items and assignment entities through the transformation service. Reads take the device's
 * location assignments, drop deactivated items and transform the rest into client items. Writes go
 * the other way, transforming each client item into an assignment, validating it, then adding it.
 * The stored rows are then read back by id and transformed again with the device's location
 * assignments to build the response.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;


namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class InventoryItemsController : ODataController
    {
        /// <summary>
        /// Name of the action parameter that carries the list of items for PostMany.
        /// </summary>
        internal const string PostManyParameterName = "entities";

        private readonly IInventoryItemAssignmentService _inventoryItemAssignmentService;
        private readonly IInventoryTransformationService _inventoryTransformationService;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IInventoryItemAssignmentValidationService _validationService;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        public InventoryItemsController(IInventoryItemAssignmentService inventoryItemAssignmentService,
            IInventoryTransformationService inventoryTransformationService,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IInventoryItemAssignmentValidationService validationService, IUnitOfWorkConfigurator unitOfWorkConfigurator)
        {
            _inventoryItemAssignmentService = inventoryItemAssignmentService;
            _inventoryTransformationService = inventoryTransformationService;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _validationService = validationService;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        [HttpGet]
        [EnableQuery]
        public IQueryable<ClientInventoryItem> Get(ODataQueryOptions options = null)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.Configuration.ToString(), ResourceLevelPrivilege.Inventory);

            var deviceId = Request.GetDeviceId();

            // Keeps assignments whose item is not deactivated and whose location's storage device
            // matches the requesting device.
            var data =
                _dailyUseItemLocationAssignmentService.GetEntitiesIncludedViews(deviceId)
                    .Where(
                        assignment =>  assignment.Item.Status != Eldatix.TorvaNia.Stock.Lookups.ItemStatus.Deactivated && assignment.Location.StorageDevice.DeviceId == deviceId)
                    ;

            return _inventoryTransformationService.Transform(data);
        }

        [HttpGet]
        [EnableQuery]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.Configuration.ToString(), ResourceLevelPrivilege.Inventory);

            // SingleOrDefault throws if more than one transformed item shares the key, rather than
            // picking one.
            var result = Get().SingleOrDefault(item => item.Id == key);

            if (result == null)
                return NotFound();

            return Ok(result);
        }

        [HttpPost]
        public IHttpActionResult Post(ClientInventoryItem item)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.Configuration.ToString(), ResourceLevelPrivilege.Inventory);

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // A one-element array is transformed and its first result taken, turning the posted
            // client item into an assignment entity.
            var assignment = _inventoryTransformationService.Transform(new[] {item}).First();

            var validationResult = _validationService.ValidateBeforeAdd(assignment);

            if (validationResult.IsCritical)
            {
                return BadRequest(validationResult.ToString());
            }

            // Unlike PostMany, this add is not wrapped in a unit of work.
            _inventoryItemAssignmentService.Add(assignment);

            // The saved assignment is re-read by its id so the response reflects stored data;
            // Single throws if the query finds none or several.
            return Ok(
                _inventoryTransformationService
                    .Transform(
                        _inventoryItemAssignmentService.Get()
                            .Where(entity => entity.Id == assignment.Id),
                        _dailyUseItemLocationAssignmentService.GetEntitiesIncludedViews(Request.GetDeviceId()))
                    .Single()
            );
        }

        [HttpPost]
        public IHttpActionResult PostMany([FromBody] ODataActionParameters parameters)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.Configuration.ToString(), ResourceLevelPrivilege.Inventory);

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Each posted item is transformed on its own, in the same way as in Post, and the
            // results are fixed in an array so validation and adding use the same objects.
            var assignments =
                ((IEnumerable<ClientInventoryItem>) parameters[PostManyParameterName]).ToArray()
                .Select(
                    entity => _inventoryTransformationService.Transform(new[] {entity}).First())
                .ToArray();

            // Every item is validated before any is added, so one critical result rejects the
            // whole batch with 400 and nothing is stored.
            foreach (var item in assignments)
            {
                var validationResult = _validationService.ValidateBeforeAdd(item);
                if (validationResult.IsCritical)
                {
                    return BadRequest(validationResult.ToString());
                }
            }

            // Collects the ids of the added assignments for the read-back query; the set removes
            // duplicate ids, so each stored row is returned once.
            var keysSet = new HashSet<string>();
            // All adds share one unit of work, which is closed before the read-back query runs.
            using (_unitOfWorkConfigurator.BeginUnitOfWork("InventoryItemsController.PostMany"))
            {
                foreach (var item in assignments)
                {
                    _inventoryItemAssignmentService.Add(item);
                    keysSet.Add(item.Id);
                }
            }

            return Ok(_inventoryTransformationService
                .Transform(
                    _inventoryItemAssignmentService.Get()
                        .Where(entity => keysSet.Contains(entity.Id)),
                    _dailyUseItemLocationAssignmentService.GetEntitiesIncludedViews(Request.GetDeviceId()))
            );
        }
    }
}
