/*
 * Exposes HTTP endpoints that drive storage hardware (compartments, doors, lifts, modules) and
 * record what was done. Most actions follow one path: they resolve a location, module or storage
 * device through the stock daily-use client. If that lookup fails, they log a system error event
 * and answer 400; otherwise they start the hardware call on IVendingMachineService as an unawaited
 * thread-pool task, write a vending event and answer 204. The client is created once per
 * controller instance on first use and is shared by every step of a request. Because the hardware
 * calls are not awaited, a 204 means the command was started, not that the hardware finished it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Model;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Proxies;
using Eldatix.TorvaNia.VendingMachines.Client.Model;
using Eldatix.TorvaNia.VendingMachines.Client.Proxies;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Eldatix.TorvaNia.VendingMachines.Services;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;
using Eldatix.TorvaNia.VendingMachines.Services.Extensions;

namespace Eldatix.TorvaNia.VendingMachines.Controllers
{
    public class VendingMachineController : ApiController
    {
        private readonly IVendingMachineService _vendingService;
        private readonly IVendingMachinesInitializer _vendingMachinesInitializer;
        /// <summary>
        /// Used as the source name of every system error event created in this controller.
        /// </summary>
        private const string Module = "VendingMachineController";
        /// <summary>
        /// Thread-safe Lazy so concurrent first accesses share one creation task; the task itself
        /// is cached, so a failed token fetch or factory call stays faulted for the rest of this
        /// controller instance's life.
        /// </summary>
        private readonly Lazy<Task<StockDailyUseClient>> _stockDailyUseClientTaskLazy;
        private Task<StockDailyUseClient> StockDailyUseClientTask => _stockDailyUseClientTaskLazy.Value;

        public VendingMachineController(IVendingMachineService vendingService, IVendingMachinesInitializer vendingMachinesInitializer, IStockDailyUseClientFactory stockDailyUseClientFactory)
        {
            _vendingService = vendingService;
            _vendingMachinesInitializer = vendingMachinesInitializer;
            _stockDailyUseClientTaskLazy = new Lazy<Task<StockDailyUseClient>>(async () =>
            {
                // Uses the credential part of the request's Authorization header when one is
                // present, so stock calls run with the caller's token; only without it is a
                // service token requested from the shop-floor token provider.
                var token = Request?.Headers?.Authorization?.Parameter ?? await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
                // The client is bound to the device id from the request together with whichever
                // token was chosen above.
                return stockDailyUseClientFactory.Create(Request.GetDeviceId(), token);
            }, true);
        }

        [HttpPost]
        public IHttpActionResult InitializeMachines([FromBody]InitializeSettings settings)
        {
            // The returned task is not awaited, so 204 is returned while initialization may still
            // be running, and a failure in it never reaches this response.
            _vendingMachinesInitializer.InitializeVendingMachinesAsync(settings.CustomerId, settings.DeviceId, settings.Reason);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public async Task<IHttpActionResult> PickFromList([FromBody]TransactionPickList pickList)
        {
            // Only this pick path asks the stock service whether the user may cancel a pick; every
            // other list action leaves the check off, and cancelling is then allowed.
            return await ExecutePickManyOnVendingMachine(VendingMachineEventType.Pick, pickList.Entities, "PickManyFailed", "Pick", true);
        }

        [HttpPost]
        public async Task<IHttpActionResult> WithdrawFromList([FromBody]TransactionPickList pickList)
        {
            // Records the same Pick event type as PickFromList and differs from it only in the
            // reason text, the error token and the missing cancel check.
            return await ExecutePickManyOnVendingMachine(VendingMachineEventType.Pick, pickList.Entities, "WithdrawManyFailed", "Withdraw");
        }

        [HttpPost]
        public async Task<IHttpActionResult> OpenForFill([FromBody]TransactionPickList pickList)
        {
            // Fill, inventory and adjustment all record an Open event with the OpenFailed token;
            // only the reason passed to PickMany tells them apart.
            return await ExecutePickManyOnVendingMachine(VendingMachineEventType.Open, pickList.Entities, "OpenFailed", "Assign");
        }

        [HttpPost]
        public async Task<IHttpActionResult> OpenForInventory([FromBody]TransactionPickList pickList)
        {
            return await ExecutePickManyOnVendingMachine(VendingMachineEventType.Open, pickList.Entities, "OpenFailed", "Inventory");
        }

		[HttpPost]
        public async Task<IHttpActionResult> OpenForReturn([FromBody]TransactionPickList pickList)
        {
            // Return and restock have their own event types and error tokens but run the same
            // PickMany path.
            return await ExecutePickManyOnVendingMachine(VendingMachineEventType.Return, pickList.Entities, "ReturnFailed", "Return");
        }

        [HttpPost]
        public async Task<IHttpActionResult> OpenForRestock([FromBody]TransactionPickList pickList)
        {
            return await ExecutePickManyOnVendingMachine(VendingMachineEventType.Restock, pickList.Entities, "RestockFailed", "Restock");
        }

        [HttpPost]
        public async Task<IHttpActionResult> OpenForWithdrawForService([FromBody]TransactionPickList pickList)
        {
            // Service and transfer withdrawals both send reason "Withdraw", so PickMany receives
            // the same input for both; only the error token logged on a failed lookup differs.
            return await ExecutePickManyOnVendingMachine(VendingMachineEventType.Pick, pickList.Entities, "PickForServiceFailed", "Withdraw");
        }

        [HttpPost]
        public async Task<IHttpActionResult> OpenForWithdrawForTransfer([FromBody]TransactionPickList pickList)
        {
            return await ExecutePickManyOnVendingMachine(VendingMachineEventType.Pick, pickList.Entities, "PickForTransferFailed", "Withdraw");
        }

        [HttpPost]
        public async Task<IHttpActionResult> OpenForAdjustment([FromBody]TransactionPickList pickList)
        {
            return await ExecutePickManyOnVendingMachine(VendingMachineEventType.Open, pickList.Entities, "OpenFailed", "Adjustment");
        }

        [HttpGet]
        public async Task<IHttpActionResult> OpenForRecycle([FromUri]string locationId)
        {
            // Passes the word Recycle as both item identification and reason to
            // UnlockCompartmentAction, with no item id and quantity 0.
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.Recycle, locationId, null, "Recycle", "Recycle", 0, "RecycleFailed", UnlockCompartmentAction);
        }

        [HttpPost]
        public async Task<IHttpActionResult> ActionRequired([FromBody] string message, [FromUri]string storageDeviceId)
        {
            // The message comes from the body and the storage device id from the query string; the
            // transaction id is fixed at 0.
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.ActionRequired, storageDeviceId,  "ActionRequiredFailed", (adapter, customer, device) => _vendingService.ActionRequired(adapter, message, new DeviceInfo {CustomerId = customer, DeviceId = device, StorageDeviceId = storageDeviceId, TransactionId = 0}));
        }

        [HttpGet]
        public async Task<IHttpActionResult> ActionDone([FromUri] string storageDeviceId)
        {
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.ActionDone, storageDeviceId, "ActionDoneFailed", (adapter, customer, device) => _vendingService.ActionDone(adapter, new DeviceInfo { CustomerId = customer, DeviceId = device, StorageDeviceId = storageDeviceId, TransactionId = 0 }));
        }

        [HttpGet]
        public async Task<IHttpActionResult> Finish([FromUri] string storageDeviceId, [FromUri]bool dispose)
        {
            return await ExecuteFinishOnVendingMachine(VendingMachineEventType.Finish, storageDeviceId, dispose, "FinishFailed");
        }

        [HttpGet]
        public async Task<IHttpActionResult> ShowLocationControlled([FromUri]string locationId, [FromUri]string itemIdentification = null)
        {
            // Unlocks one compartment with reason "Show"; itemIdentification is optional and
            // passed through unchanged, null when omitted.
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.Open, locationId, null, itemIdentification, "Show", 0, "OpenFailed", UnlockCompartmentAction);
        }

        [HttpGet]
        public async Task<IHttpActionResult> ReopenLocationControlled([FromUri]string locationId)
        {
            // Reopen sends no item data and a null reason, so UnlockCompartmentAction forwards
            // null as the reason.
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.OpenReopen, locationId, null, null, null, 0, "OpenFailed", UnlockCompartmentAction);
        }

        [HttpGet]
        public async Task<IHttpActionResult> Lock([FromUri]string locationId)
        {
            // Locking records CloseReopen, the same event type the CancelOpenFor* actions record.
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.CloseReopen, locationId, null, null, null, 0, "CloseFailed", LockCompartmentAction);
        }

        [HttpGet]
        public async Task<IHttpActionResult> LockMachine([FromUri]string storageDeviceId, [FromUri]long transactionId)
        {
            // LockMachine and the door-tracking actions carry the caller's transaction id in
            // DeviceInfo; the other storage-device actions send 0 or leave it unset.
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.LockAllMachine, storageDeviceId, "LockMachineFailed", (adapter, customer, device) => _vendingService.LockMachine(adapter, new DeviceInfo() { CustomerId = customer, DeviceId = device, StorageDeviceId = storageDeviceId, TransactionId = transactionId }));
        }

        [HttpPost]
        public async Task<IHttpActionResult> CancelOpenForFill([FromBody]IEnumerable<LocationItem> locationItem)
        {
            // All five CancelOpenFor* actions share CloseReopen; every cancel action, whatever its
            // event type, ends in _vendingService.CancelPickMany for the first listed location
            // only.
            return await ExecuteCancelOperation(locationItem, VendingMachineEventType.CloseReopen);
        }

        [HttpPost]
        public async Task<IHttpActionResult> CancelOpenForAdjustment([FromBody]IEnumerable<LocationItem> locationItem)
        {
            return await ExecuteCancelOperation(locationItem, VendingMachineEventType.CloseReopen);
        }

        [HttpPost]
        public async Task<IHttpActionResult> CancelOpenForInventory([FromBody]IEnumerable<LocationItem> locationItem)
        {
            return await ExecuteCancelOperation(locationItem, VendingMachineEventType.CloseReopen);
        }

        [HttpPost]
        public async Task<IHttpActionResult> CancelOpenForReturn([FromBody]IEnumerable<LocationItem> locationItem)
        {
            return await ExecuteCancelOperation(locationItem, VendingMachineEventType.CloseReopen);
        }

        [HttpPost]
        public async Task<IHttpActionResult> CancelOpenForRestock([FromBody]IEnumerable<LocationItem> locationItem)
        {
            return await ExecuteCancelOperation(locationItem, VendingMachineEventType.CloseReopen);
        }

        [HttpPost]
        public async Task<IHttpActionResult> CancelPickMany([FromBody]IEnumerable<LocationItem> locationItem)
        {
            return await ExecuteCancelOperation(locationItem, VendingMachineEventType.CancelPickMany);
        }

        [HttpPost]
        public async Task<IHttpActionResult> CancelWithdrawMany([FromBody]IEnumerable<LocationItem> locationItem)
        {
            return await ExecuteCancelOperation(locationItem, VendingMachineEventType.CancelWithdrawMany);
        }

        [HttpGet]
        public async Task<IHttpActionResult> RetrieveDoorStatus([FromUri]string storageDeviceId)
        {
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.RetrieveDoorStatus, storageDeviceId, "RetrieveDoorStatusFailed", (adapter, customer, device) => _vendingService.RetrieveDoorStatus(adapter, new DeviceInfo() { CustomerId = customer, DeviceId = device, StorageDeviceId = storageDeviceId, TransactionId = 0 }));
        }

        [HttpGet]
        public async Task<IHttpActionResult> TrackDoorStatus([FromUri]string storageDeviceId, [FromUri]long transactionId)
        {
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.TrackDoorStatus, storageDeviceId, "TrackDoorStatusFailed", (adapter, customer, device) => _vendingService.TrackDoorStatus(adapter, new DeviceInfo() { CustomerId = customer, DeviceId = device, StorageDeviceId = storageDeviceId, TransactionId = transactionId }));
        }

        [HttpGet]
        public async Task<IHttpActionResult> CancelTrackDoorStatus([FromUri]string storageDeviceId, [FromUri]long transactionId)
        {
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.TrackDoorStatus, storageDeviceId, "CancelTrackDoorStatusFailed", (adapter, customer, device) => _vendingService.CancelTrackDoorStatus(adapter, new DeviceInfo() { CustomerId = customer, DeviceId = device, StorageDeviceId = storageDeviceId, TransactionId = transactionId }));
        }

        [HttpGet]
        public async Task<IHttpActionResult> LocationLightOn([FromUri]string locationId, [FromUri]string itemIdentification = null)
        {
            // Uses the location-based helper but lights the compartment instead of locking it; the
            // lambda sends the outer itemIdentification, which is the same value handed into the
            // helper.
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.LocationLightOn, locationId, null, itemIdentification, null, 0, "LocationLightOnFailed", (hw, locId, itemId, identification, quantity, customer, device, reason) => _vendingService.LocationLightOn(hw.AdapterType, hw.CompartmentAddress, itemIdentification, new DeviceInfo() { CustomerId = customer, DeviceId = device, StorageDeviceId = hw.StorageDeviceId }));
        }

        [HttpPost]
        public async Task<IHttpActionResult> PositionLightOn([FromBody]PositionLightOnView lightOnView)
        {
            // The body supplies both the storage device id used for the lookup and the positions,
            // which are forwarded unchanged.
            return await ExecuteOperationOnVendingMachine(VendingMachineEventType.PositionLightOn, lightOnView.StorageDeviceId, "PositionLightOnFailed", (adapter, customer, device) => _vendingService.PositionLightOn(adapter, lightOnView.Positions, new DeviceInfo() { CustomerId = customer, DeviceId = device, StorageDeviceId = lightOnView.StorageDeviceId }));
        }

        [HttpGet]
        public async Task<IHttpActionResult> ShowModule([FromUri]string storageModuleId, [FromUri]long transactionId)
        {
            return await ExecuteShowModuleOnVendingMachine(storageModuleId, transactionId);
        }

        [HttpGet]
        public async Task<IHttpActionResult> OpenDoor([FromUri]string storageDeviceId)
        {
            // The door, rolo, layout and rescan actions repeat the lookup-and-fail steps inline
            // instead of using the storage-device helper; of the four door and rolo actions, only
            // OpenRolo writes a vending event.
            var storageDevice = await GetStorageDeviceInfoAsync(storageDeviceId);
            if (storageDevice == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), "OpenDoorFailed");
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageDeviceIdMissing");
            }
            // Started without awaiting; the 204 below is returned whether or not the door command
            // later succeeds.
            Task.Run(() => _vendingService.OpenDoor(storageDevice.AdapterType, new DeviceInfo { CustomerId = Thread.CurrentPrincipal.GetCustomerId(), DeviceId = Request.GetDeviceId(), StorageDeviceId = storageDeviceId }));

            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpGet]
        public async Task<IHttpActionResult> CancelOpenDoor([FromUri]string storageDeviceId)
        {
            var storageDevice = await GetStorageDeviceInfoAsync(storageDeviceId);
            if (storageDevice == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), "CancelOpenDoorFailed");
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageDeviceIdMissing");
            }
            Task.Run(() => _vendingService.CancelOpenDoor(storageDevice.AdapterType, new DeviceInfo { CustomerId = Thread.CurrentPrincipal.GetCustomerId(), DeviceId = Request.GetDeviceId(), StorageDeviceId = storageDeviceId }));

            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpGet]
        public async Task<IHttpActionResult> OpenRolo([FromUri]string storageDeviceId)
        {
            var storageDevice = await GetStorageDeviceInfoAsync(storageDeviceId);
            if (storageDevice == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), "UnableToRetrieveStorageDevice");
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageDeviceIdMissing");
            }
            Task.Run(() => _vendingService.OpenRolo(storageDevice.AdapterType, new DeviceInfo { CustomerId = Thread.CurrentPrincipal.GetCustomerId(), DeviceId = Request.GetDeviceId(), StorageDeviceId = storageDeviceId }));
            // The event needs a HardwareLocationInformation, so the storage device id is stored as
            // its Address and the communication port keeps its default.
            var hwInfo = new HardwareLocationInformation { AdapterType = storageDevice.AdapterType, Address = storageDeviceId };
            await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateVendingEventAsync(CreateEvent(null, null, 0, hwInfo, VendingMachineEventType.OpenRolo));

            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpGet]
        public async Task<IHttpActionResult> CancelOpenRolo([FromUri]string storageDeviceId)
        {
            var storageDevice = await GetStorageDeviceInfoAsync(storageDeviceId);
            if (storageDevice == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), "UnableToRetrieveStorageDevice");
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageDeviceIdMissing");
            }
            Task.Run(() => _vendingService.CancelOpenRolo(storageDevice.AdapterType, new DeviceInfo { CustomerId = Thread.CurrentPrincipal.GetCustomerId(), DeviceId = Request.GetDeviceId(), StorageDeviceId = storageDeviceId }));

            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpGet]
        public async Task<IHttpActionResult> LantarioLayout([FromUri]string storageDeviceId)
        {
            var storageDevice = await GetStorageDeviceInfoAsync(storageDeviceId);
            if (storageDevice == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), "UnableToRetrieveStorageDevice");
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageDeviceIdMissing");
            }
            // Layouts exist only for adapters accepted by IsLantarioType; any other device gets a
            // system event and 400 with the token LantarioLayoutFailed.
            if (!storageDevice.AdapterType.IsLantarioType())
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), "LantarioLayoutFailed");
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("LantarioLayoutFailed");
            }
            try
              {
                // Unlike the hardware commands, this read is awaited because its result becomes
                // the response body.
                var layout = await _vendingService.GetLantarioLayoutAsync(storageDevice.AdapterType, new DeviceInfo { CustomerId = Thread.CurrentPrincipal.GetCustomerId(), DeviceId = Request.GetDeviceId(), StorageDeviceId = storageDeviceId }).ConfigureAwait(false);
                // A null or empty layout is logged and treated as a failure rather than returned
                // as an empty 200.
                if (layout == null || !layout.Any())
                {
                    VendingMachinesEventSource.Log.Failure("Missing Lantario layout data");
                    return BadRequest("LantarioLayoutFailed");
                }
                return Ok(layout);
              }
            catch (LantarioLayoutException ex)
              {
                // Layout errors carry their own token, which becomes the 400 body so the caller
                // sees the specific reason; any other exception below maps to the generic
                // LantarioLayoutFailed.
                VendingMachinesEventSource.Log.Failure(ex.Message);
                return BadRequest(ex.ErrorToken);
              }
            catch (Exception ex)
              {
                VendingMachinesEventSource.Log.Failure(ex);
                return BadRequest("LantarioLayoutFailed");
              }
        }

        [HttpPost]
        public async Task<IHttpActionResult> RescanConfiguration([FromBody]RescanParams rescanParams)
        {
            // Requires a body; its StorageDeviceId drives the lookup, and its StorageModules are
            // forwarded unchanged to RescanConfiguration.
            var storageDevice = await GetStorageDeviceInfoAsync(rescanParams.StorageDeviceId);
            if (storageDevice == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), "UnableToRetrieveStorageDevice");
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageDeviceIdMissing");
            }
            Task.Run(() => _vendingService.RescanConfiguration(storageDevice.AdapterType, rescanParams.StorageModules, new DeviceInfo { CustomerId = Thread.CurrentPrincipal.GetCustomerId(), DeviceId = Request.GetDeviceId(), StorageDeviceId = rescanParams.StorageDeviceId }));
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public async Task<IHttpActionResult> UpdateConfiguration([FromBody]UpdateConfigurationProxy configuration)
        {
            // Looks the device up under the device id from the body rather than the request's; the
            // body's customer and device ids also fill DeviceInfo below instead of the principal.
            var storageDevice = await GetStorageDeviceInfoAsync(configuration.StorageDeviceId, configuration.DeviceId);
            if (storageDevice == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), "UnableToRetrieveStorageDevice");
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageDeviceIdMissing");
            }
            // Only GalritoCompact devices take configuration updates; every other adapter type
            // gets 200 with nothing sent.
            if (storageDevice.AdapterType != (int)AdapterType.GalritoCompact)
        	{
    			return StatusCode(HttpStatusCode.OK);
            }

            // Awaited, unlike the hardware commands, so exceptions from the update propagate out
            // of this action. Modules and their stock locations are copied field by field into
            // service types, and ToArray materializes both levels before the call.
            await _vendingService.UpdateConfigurationAsync(new DeviceInfo { CustomerId = configuration.CustomerId, DeviceId = configuration.DeviceId, StorageDeviceId = configuration.StorageDeviceId }, storageDevice.AdapterType, storageDevice.SerialNumber, configuration.Modules.Select(x => new StorageModuleInfo
                {
                    Id = x.Id,
                    LocationsCount = x.LocationsCount,
                    IsControlled = x.IsControlled,
                    StockLocations = x.StockLocations.Select(l => new StockLocationInfo
                    {
                        Id = l.Id,
                        Name = l.Name,
                        X = l.X,
                        Y = l.Y,
                        SizeX = l.SizeX,
                        SizeY = l.SizeY
                    }).ToArray()
                }).ToArray()).ConfigureAwait(false);
            return StatusCode(HttpStatusCode.OK);
        }

        /// <summary>
        /// Matches the eight-argument delegate of the location-based helper; reason is accepted for
        /// that shape but not passed to LockCompartment. Span 1 addresses a single compartment.
        /// </summary>
        private void LockCompartmentAction(HardwareLocationInformation hw, string locationId, string itemId, string itemIdentification, int quantity, int customerId, string deviceId, string reason)
        {
            _vendingService.LockCompartment(hw.CommunicationPort, hw.AdapterType, new DeviceInfo { CustomerId = customerId, DeviceId = deviceId, StorageDeviceId = hw.StorageDeviceId }, new PickItemLocation
            {
                HardwareAddress = hw.Address,
                Location = hw.CompartmentAddress,
                ItemId = itemId,
                ItemIdentification = itemIdentification,
                LocationId = locationId,
                Quantity = quantity,
                Span = 1
            });
        }

        /// <summary>
        /// Same mapping as LockCompartmentAction, except that reason is forwarded; this is what
        /// distinguishes Show, Recycle and reopen at the service.
        /// </summary>
        private void UnlockCompartmentAction(HardwareLocationInformation hw, string locationId, string itemId, string itemIdentification, int quantity, int customerId, string deviceId, string reason)
        {
            _vendingService.UnlockCompartment(hw.CommunicationPort, hw.AdapterType, new DeviceInfo { CustomerId = customerId, DeviceId = deviceId, StorageDeviceId = hw.StorageDeviceId }, new PickItemLocation
            {
                HardwareAddress = hw.Address,
                Location = hw.CompartmentAddress,
                ItemId = itemId,
                ItemIdentification = itemIdentification,
                LocationId = locationId,
                Quantity = quantity,
                Span = 1
            }, reason);
        }

        /// <summary>
        /// Builds one PickMany call for the whole list: it resolves each location once and takes
        /// port, adapter, device type and storage device id from the first location that supplies
        /// them. It then starts PickMany without awaiting and writes one vending event per input
        /// item.
        /// </summary>
        private async Task<IHttpActionResult> ExecutePickManyOnVendingMachine(VendingMachineEventType fromEvent, IEnumerable<PickItem> pickItems, string errorMessage, string reason, bool checkCanCancel = false)
        {
            // A null or empty list returns 204 with no hardware call and no event. Count()
            // enumerates the sequence, and both loops below enumerate it again.
            if (pickItems == null || pickItems.Count() == 0)
            {
                return StatusCode(HttpStatusCode.NoContent);
            }

            // Zero and null mean not set yet; each is filled from the first location with a value
            // and never overwritten, so all picks go to that one port, adapter and storage device.
            // Example: locations A on port 3 then B on port 5 give comPort 3 for both.
            short comPort = 0;
            var adapterType = (AdapterType)0;
            var deviceType = (DeviceType)0;
            string storageDeviceId = null;
            
            // Privileges are queried only when the caller asked for the check; otherwise
            // cancelling is allowed.
            var canCancel = checkCanCancel ? await CanCancelPick() : true;
        
            // Cached by location id, so for locations A, B, A only two lookups are made and the
            // second A reuses the first result. The event loop below also reads from this cache.
            var locationToHLI = new Dictionary<string, HardwareLocationInformation>();
            var pickLocations = new List<PickItemLocation>();
            foreach (var item in pickItems)
            {
                HardwareLocationInformation hw;
                if (locationToHLI.ContainsKey(item.LocationId))
                {
                    hw = locationToHLI[item.LocationId];
                }
                else
                {
                    hw = await (await StockDailyUseClientTask.ConfigureAwait(false)).GetHardwareLocationAsync(item.LocationId);
                }
                // A missing location stops the whole list before PickMany starts, so no partial
                // list is sent; the per-endpoint errorMessage goes into the system event while the
                // 400 carries the generic token.
                if (hw == null)
                {
                    var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveHardwareLocation", Request.GetDeviceId(), errorMessage);
                    await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                    return BadRequest("UnableToRetrieveHardwareLocation");
                }
                locationToHLI[item.LocationId] = hw;
		
                if (comPort == 0)
                {
                    comPort = hw.CommunicationPort;
                }
                if (adapterType == 0)
                {
                    adapterType = (AdapterType)hw.AdapterType;
                }
                if (deviceType == 0)
                {
                    deviceType = (DeviceType)hw.StorageDeviceType;
                }
                if (string.IsNullOrEmpty(storageDeviceId))
                {
                    storageDeviceId = hw.StorageDeviceId;
                }

                pickLocations.Add(new PickItemLocation
                {
                    HardwareAddress = hw.Address,
                    Location = hw.CompartmentAddress,
                    ItemId = item.ItemId,
                    ItemIdentification = item.ItemIdentification,
                    LocationId = item.LocationId,
                    Quantity = item.Quantity,
                    LocationRule = item.LocationRule,
                    Span = 1
                });
            }

            // Built on the request thread, so the principal and Request are read before the task
            // starts.
            var deviceInfo = new DeviceInfo { CustomerId = Thread.CurrentPrincipal.GetCustomerId(), DeviceId = Request.GetDeviceId(), StorageDeviceId = storageDeviceId };
            // Not awaited; the events below are written while the hardware may still be working,
            // and a PickMany failure does not change the 204.
            Task.Run(() => _vendingService.PickMany(comPort, pickLocations.ToArray(), (int)adapterType, deviceType, deviceInfo, canCancel, reason));
            // One event per input item, repeats included, each with that item's quantity; the
            // dictionary lookup cannot miss because every item's location was stored above.
            foreach (var item in pickItems)
            {
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateVendingEventAsync(CreateEvent(item.LocationId, item.ItemId, item.Quantity, locationToHLI[item.LocationId], fromEvent));
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Location-based path: one hardware location lookup, then the action runs on a pool task
        /// with the location, the item data and the caller's customer and device ids, then one
        /// vending event is written. The delegate's arguments come in the same order as this
        /// method's item parameters.
        /// </summary>
        private async Task<IHttpActionResult> ExecuteOperationOnVendingMachine(VendingMachineEventType eventType, string locationId, string itemId, string itemIdentification, string reason, int quantity, string errorMessage, Action<HardwareLocationInformation, string, string, string, int, int, string, string> action)
        {
            var hardwareLocation = await (await StockDailyUseClientTask.ConfigureAwait(false)).GetHardwareLocationAsync(locationId);
            if (hardwareLocation == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveHardwareLocation", Request.GetDeviceId(), errorMessage);
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("UnableToRetrieveHardwareLocation");
            }
            // Customer and device ids are read inside the lambda, that is, when the task runs
            // rather than at this line.
            Task.Run(() => action(hardwareLocation, locationId, itemId, itemIdentification, quantity, Thread.CurrentPrincipal.GetCustomerId(), Request.GetDeviceId(), reason));

            // Written right after the task is scheduled, so the event records the request, not the
            // hardware outcome.
            await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateVendingEventAsync(CreateEvent(locationId, itemId, quantity, hardwareLocation, eventType));
            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Storage-device path: the action receives adapter type, customer id and device id, and
        /// anything else it needs is captured by the caller's lambda. A lookup that throws, finds
        /// nothing or finds several devices all lead to 400 StorageDeviceIdMissing.
        /// </summary>
        private async Task<IHttpActionResult> ExecuteOperationOnVendingMachine(VendingMachineEventType eventType, string storageDeviceId, string errorMessage, Action<int, int, string> action)
        {
            var storageDevice = await GetStorageDeviceInfoAsync(storageDeviceId);
            if (storageDevice == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), errorMessage);
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageDeviceIdMissing");
            }
            Task.Run(() => action(storageDevice.AdapterType, Thread.CurrentPrincipal.GetCustomerId(), Request.GetDeviceId()));

            // The event has no location or item and quantity 0; the port comes from the device
            // record.
            await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateVendingEventAsync(CreateEvent(null, null, 0, new HardwareLocationInformation { AdapterType = storageDevice.AdapterType, CommunicationPort = storageDevice.CommunicationPort, StorageDeviceId = storageDeviceId }, eventType));
            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Finish can cover several devices: each device returned for the id is checked, and only
        /// the six listed adapter types get a Finish call and an event. Others are passed over and
        /// the result is still 204. Discovery here does not catch exceptions, so a failing lookup
        /// propagates.
        /// </summary>
        private async Task<IHttpActionResult> ExecuteFinishOnVendingMachine(VendingMachineEventType eventType, string storageDeviceId, bool dispose, string errorMessage)
        {
            var storageDevices = await DiscoverStorageDevicesAsync(storageDeviceId);
            if (storageDevices == null || !storageDevices.Any())
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageDevice", Request.GetDeviceId(), errorMessage);
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageDeviceIdMissing");
            }

            foreach (var sdInfo in storageDevices)
            {
                if (sdInfo.AdapterType == (int)AdapterType.KardexMegamat
                    || sdInfo.AdapterType == (int)AdapterType.KardexShuttle
                    || sdInfo.AdapterType == (int)AdapterType.KardexMove
                    || sdInfo.AdapterType == (int)AdapterType.ModulaLift
                    || sdInfo.AdapterType == (int)AdapterType.GalritoCompact
                    || sdInfo.AdapterType == (int)AdapterType.HanelLift)
                {
                    // sdInfo is a new variable in each foreach iteration, so each started task
                    // sees its own device.
                    Task.Run(() => _vendingService.Finish(sdInfo.AdapterType, new DeviceInfo { CustomerId = Thread.CurrentPrincipal.GetCustomerId(), DeviceId = Request.GetDeviceId(), StorageDeviceId = sdInfo.Id }, sdInfo.SerialNumber, dispose));
                    await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateVendingEventAsync(CreateEvent(null, null, 0, new HardwareLocationInformation { AdapterType = sdInfo.AdapterType, CommunicationPort = sdInfo.CommunicationPort, StorageDeviceId = sdInfo.Id }, eventType));
                }
            }
            return StatusCode(HttpStatusCode.NoContent);
        }

        private async Task<IHttpActionResult> ExecuteCancelOperation(IEnumerable<LocationItem> locationItem, VendingMachineEventType cancelOperationType)
        {
            // A null or empty list returns 204 with nothing sent.
            if (locationItem == null || !locationItem.Any())
            {
                return StatusCode(HttpStatusCode.NoContent);
            }
            // Only the first item is used and the rest are ignored; quantity 0 and no item
            // identification are sent, while LocationRule comes from this first item through the
            // lambda's capture.
            var pick = locationItem.First();
            return await ExecuteOperationOnVendingMachine(cancelOperationType, pick.LocationId, pick.ItemId, null, null, 0, "CancelFailed", (hw, locationId, itemId, itemIdentification, quantity, customer, device, reason) => _vendingService.CancelPickMany(hw.AdapterType, hw.CommunicationPort, new DeviceInfo { CustomerId = customer, DeviceId = device, StorageDeviceId = hw.StorageDeviceId }, new[]{new PickItemLocation
            {
                HardwareAddress = hw.Address,
                Location = hw.CompartmentAddress,
                ItemId = itemId,
                ItemIdentification = itemIdentification,
                LocationId = locationId,
                LocationRule = pick.LocationRule,
                Quantity = quantity,
                Span = 1
            }})).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists the manufacturer strings ShowModule accepts; the comparison is exact and
        /// case-sensitive.
        /// </summary>
        private bool IsShowModuleManufacturer(string manufacturer)
        {
            return manufacturer == "AutoCribTX750" || manufacturer == "ModulaLift" ||
                manufacturer == "KardexMegamatRS" || manufacturer == "KardexShuttleXP" || manufacturer == "GalritoCompact" || manufacturer == "HanelLift";
        }

        private async Task<IHttpActionResult> ExecuteShowModuleOnVendingMachine(string storageModuleId, long transactionId)
        {
            var moduleInfo = await (await StockDailyUseClientTask.ConfigureAwait(false)).GetStorageModuleInfoByIdAsync(storageModuleId);
            if (moduleInfo == null)
            {
                var sysEvent = SystemEvent.CreateSystemErrorEvent(EventCategory.System, Module, "UnableToRetrieveStorageModule", Request.GetDeviceId(), "ShowColumnFailed");
                await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateSystemEventAsync(sysEvent);
                return BadRequest("StorageModuleMissing");
            }
            if (!IsShowModuleManufacturer(moduleInfo.Manufacturer))
            {
                return BadRequest("InvalidStorageDeviceManufacturer");
            }

            int adapter;
            // ModulaLift passes the check above but has no case here, so it falls to the default
            // and is shown through the KardexMove adapter.
            switch(moduleInfo.Manufacturer)
            {
               case "AutoCribTX750":
                    adapter = (int)(AdapterType.AutoCribTX750);
                    break;
                case "KardexShuttleXP":
                    adapter = (int)(AdapterType.KardexShuttle);
                    break;
                case "KardexMegamatRS":
                    adapter = (int)(AdapterType.KardexMegamat);
                    break;
                case "GalritoCompact":
                    adapter = (int)(AdapterType.GalritoCompact);
                    break;
                case "HanelLift":
                    adapter = (int)(AdapterType.HanelLift);
                    break;
                default:
                    adapter = (int)(AdapterType.KardexMove);
                    break;
            }

            // Without an OpeningAddress the address alone is used; otherwise both are joined, so
            // opening O2 with address 14 gives O2;14. GalritoCompact and HanelLift replace this
            // with serial;box;address.
            var moduleName = string.IsNullOrWhiteSpace(moduleInfo.OpeningAddress) ? moduleInfo.Address : moduleInfo.OpeningAddress + ";" + moduleInfo.Address;
            if (moduleInfo.Manufacturer == "GalritoCompact" || moduleInfo.Manufacturer == "HanelLift")
            {
                moduleName = $"{moduleInfo.SerialNumber};{moduleInfo.BoxNumber};{moduleInfo.Address}";
            }

            // Read before the task starts, unlike the customer id, which the lambda reads when it
            // runs.
            var deviceId = Request.GetDeviceId();
            Task.Run(() => _vendingService.ShowModule(adapter, moduleName, new DeviceInfo {CustomerId = Thread.CurrentPrincipal.GetCustomerId(), DeviceId = deviceId, StorageDeviceId = moduleInfo.StorageDeviceId, TransactionId = transactionId }));
            await (await StockDailyUseClientTask.ConfigureAwait(false)).CreateVendingEventAsync(CreateEvent(null, null, 0, new HardwareLocationInformation { AdapterType = adapter, Address = moduleInfo.Address, StorageDeviceId = moduleInfo.StorageDeviceId }, VendingMachineEventType.ShowModule));
            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Returns every match for the id on the request's device, with no count filter, for use by
        /// Finish.
        /// </summary>
        private async Task<IEnumerable<StorageDeviceInformation>> DiscoverStorageDevicesAsync(string storageDeviceId)
        {
            return await (await StockDailyUseClientTask.ConfigureAwait(false)).GetStorageDevicesAsync(Request.GetDeviceId(), null, storageDeviceId);
        }

        /// <summary>
        /// Returns the single matching device, or null when the call throws, returns null, or
        /// returns zero or several devices; callers treat every null as StorageDeviceIdMissing.
        /// deviceId falls back to the request's device id.
        /// </summary>
        private async Task<StorageDeviceInformation> GetStorageDeviceInfoAsync(string storageDeviceId, string deviceId = null)
        {
            try
            {
                var storageDevices = await (await StockDailyUseClientTask.ConfigureAwait(false)).GetStorageDevicesAsync(deviceId ?? Request.GetDeviceId(), null, storageDeviceId);
                return storageDevices == null || storageDevices.Count() != 1 ? null : storageDevices.First();
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> CanCancelPick()
        {
            // Privileges are fetched on every call, with no caching and no cancellation.
            return (await (await StockDailyUseClientTask.ConfigureAwait(false)).GetShopFloorPrivilegesAsync(CancellationToken.None).ConfigureAwait(false)).CanCancelPick;

        }

        /// <summary>
        /// Every vending event gets a fresh GUID id, a UTC timestamp and Information severity. User
        /// and customer come from the current principal and the device from the request, so this
        /// must run where both are available. The adapter type is stored as integer text, for
        /// example 3 becomes "3".
        /// </summary>
        private Events.Contracts.DailyUse.VendingMachineEvent CreateEvent(string stockLocationId, string itemId, int quantity, HardwareLocationInformation hardwareLocationInformation, VendingMachineEventType eventType)
        {
            return new Events.Contracts.DailyUse.VendingMachineEvent
            {
                Id = Guid.NewGuid().ToString(),
                AdapterType = hardwareLocationInformation.AdapterType.ToString(),
                CommunicationPort = hardwareLocationInformation.CommunicationPort,
                Address = hardwareLocationInformation.Address,
                CompartmentAddress = hardwareLocationInformation.CompartmentAddress,
                Action = eventType,
                CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                Username = Thread.CurrentPrincipal.GetUserName(),
                UserFullName = Thread.CurrentPrincipal.GetUserFullName(),
                UserGroupName = Thread.CurrentPrincipal.GetRole(),
                DeviceId = Request.GetDeviceId(),
                Type = Events.Contracts.EventType.VendingMachine,
                Severity = EventSeverity.Information,
                TimeStamp = DateTimeOffset.UtcNow,
                Quantity = quantity,
                StockLocationId = stockLocationId,
                ItemId = itemId
            };
        }
    }
}
