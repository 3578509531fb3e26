/*
 * Exposes the current user's stock inventories on the requesting device as OData resources:
 * listing open inventories, creating them, sending summaries and deleting them. Every read goes
 * through GetClientInventory, which narrows inventories to the user name and device id. It then
 * hands them to the transformation service together with the device's location assignments and
 * serialized item instances. Writes run inside a unit of work, and Create and GetSummary read
 * their results back through the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class InventoriesController : ODataController
    {
        /// <summary>
        /// Name of the action parameter that carries the item keys for Create.
        /// </summary>
        internal const string CreateKeysParameterName = "keys";
        /// <summary>
        /// Name of the action parameter that carries the inventory id for GetSummary.
        /// </summary>
        internal const string InventoryIdParameterName = "id";

        private readonly IInventoryService _inventoryService;
        private readonly IInventoryTransformationService _inventoryTransformationService;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IInventoryValidationService _validationService;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IDailyUseItemNotificationService _itemNotificationService;
        private readonly ISettingsViewRepository _settings;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        public InventoriesController(IInventoryService inventoryService,
            IInventoryTransformationService inventoryTransformationService,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IInventoryValidationService validationService, IDailyUseSerializedItemInstanceService serializedItemInstanceService, IDailyUseItemNotificationService itemNotificationService, ISettingsViewRepository settingsView, IUnitOfWorkConfigurator unitOfWorkConfigurator)
        {
            _inventoryService = inventoryService;
            _inventoryTransformationService = inventoryTransformationService;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _validationService = validationService;
            _serializedItemInstanceService = serializedItemInstanceService;
            _itemNotificationService = itemNotificationService;
            _settings = settingsView;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        /// <summary>
        /// Lists only inventories that still have at least one item without a RealQuantity, so an
        /// inventory whose items all have a counted quantity no longer appears here.
        /// </summary>
        [HttpGet]
        [EnableQuery]
        public IQueryable<ClientInventory> Get(ODataQueryOptions options = null)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.Configuration.ToString(), ResourceLevelPrivilege.Inventory);

            return GetClientInventory(false)
                .Where(clientInventory => clientInventory.InventoryItems.Any(item => !item.RealQuantity.HasValue));
        }

        /// <summary>
        /// Goes through the parameterless Get, so it repeats that authorization check and the
        /// open-items filter; a fully counted inventory yields 404 here even though it still
        /// exists.
        /// </summary>
        [EnableQuery]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            var result = Get().FirstOrDefault(x => x.Id == key);

            if (result == null)
            {
                return NotFound();
            }

            return Ok(result);
        }

        /// <summary>
        /// Unlike Get, this reads through GetClientInventory(true) without the open-items filter,
        /// so completed inventories can still be summarised.
        /// </summary>
        [EnableQuery]
        [HttpPost]
        public IHttpActionResult GetSummary([FromBody] ODataActionParameters parameters)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.Configuration.ToString(), ResourceLevelPrivilege.Inventory);

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var inventoryId = (string)parameters[InventoryIdParameterName];

            var inventory = GetClientInventory(true)
                .FirstOrDefault(i => i.Id == inventoryId);

            if (inventory == null)
            {
                return NotFound();
            }
            // Single throws if the settings view has no row or more than one, so exactly one
            // settings record must exist before a summary can be sent.
            var settingsConfig = _settings.Get().Single();
            // The summary is sent first, then the email, which is built from the company name,
            // date format, time zone and reason-code setting.
            _inventoryService.SendSummary(Request.GetDeviceId(), inventory);
            _itemNotificationService.SendInventoryEmail(Request.GetDeviceId(), inventory, settingsConfig.CompanyName, settingsConfig.DateTimeFormat, settingsConfig.TimeZoneInfo, settingsConfig.TimeZoneDaylightAdjust, settingsConfig.IsMandatoryReasonCodeForDiscrepancy);
            return Ok(inventory);
        }

        [EnableQuery]
        [HttpPost]
        public IHttpActionResult Create(ODataActionParameters parameters)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.Configuration.ToString(), ResourceLevelPrivilege.Inventory);

            // The indexer throws if the "keys" parameter is absent, and the cast fails unless the
            // value is a sequence of strings; ToArray fixes the keys so validation and creation
            // see the same set.
            var keys = ((IEnumerable<string>)parameters[CreateKeysParameterName]).ToArray();
            var deviceId = Request.GetDeviceId();

            // Validation runs before any unit of work is opened, so a critical result returns 400
            // with the result's text and nothing is created.
            var validationResult =
                _validationService.ValidateBeforeCreate(deviceId, keys);
            if (validationResult.IsCritical)
            {
                return BadRequest(validationResult.ToString());
            }
            // The using block closes the unit of work before Get builds the response, so the
            // returned list is queried after creation has finished.
            using (_unitOfWorkConfigurator.BeginUnitOfWork("InventoriesController.Create"))
            {
                _inventoryService.Create(keys, deviceId, Thread.CurrentPrincipal.GetUserName());
            }

            // Returns all open inventories for this user and device, not only the one just
            // created.
            return Ok(Get());
        }

        /// <summary>
        /// The key argument is never read; the service is given only the device id and user name.
        /// </summary>
        [HttpDelete]
        public IHttpActionResult Delete(string key)
        {
            Request.ThrowIfAuthorizationRequired(PrivilegeCode.Configuration.ToString(), ResourceLevelPrivilege.Inventory);

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            using (_unitOfWorkConfigurator.BeginUnitOfWork("InventoriesController.Delete"))
            {
                // Returning NotFound inside the using block still disposes the unit of work before
                // the response is sent.
                if (!_inventoryService.Delete(Request.GetDeviceId(), Thread.CurrentPrincipal.GetUserName()))
                {
                    return NotFound();
                }
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Builds the client view of the current user's inventories on the requesting device; the
        /// summary flag is passed straight to the transformation service.
        /// </summary>
        private IQueryable<ClientInventory> GetClientInventory(bool summary)
        {
            var deviceId = Request.GetDeviceId();
            var userName = Thread.CurrentPrincipal.GetUserName();

            return _inventoryTransformationService.Transform(_inventoryService.Get()
                    .Where(item => item.UserName == userName && item.Device.Id == deviceId),
                _dailyUseItemLocationAssignmentService.GetEntitiesIncludedViews(deviceId),
                _serializedItemInstanceService.GetEntitiesViews(deviceId),
                deviceId + userName.Replace("\\", string.Empty), summary);
        }
    }
}
