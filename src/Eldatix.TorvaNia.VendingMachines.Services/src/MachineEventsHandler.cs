/*
 * Receives events raised by vending machine adapters and turns each one into notifications through
 * the shared daily-use notification client. Some event types also trigger stock lookups or record
 * a vending event in the stock service. OnEventOccured picks one branch by event type. Every stock
 * call goes through GetStockClientAsync, which gets an access token and creates a client for the
 * event's device. GetHDInfo packs the event's hardware coordinates so a stock location can be
 * found when the event carries no location id. CreateEvent builds recorded events from the
 * incoming event, the current thread principal and fallback settings, and any exception escaping a
 * branch is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ev = Eldatix.TorvaNia.Events.Contracts;
using gn = Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Accessories.Client;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using cv = Eldatix.TorvaNia.Stock.DailyUse.Client.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Model;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Proxies;
using Eldatix.TorvaNia.VendingMachines.Client.Model;

namespace Eldatix.TorvaNia.VendingMachines.Services
{
    /// <summary>
    /// Holds only the two client factories and no per-event state; each call builds the clients it
    /// needs.
    /// </summary>
    public class MachineEventsHandler : IMachineEventsHandler
    {
        private readonly IStockDailyUseClientFactory _stockDailyUseClientFactory;
        private readonly IAccessoriesIntegrationClientFactory _accessoriesIntegrationClientFactory;

        public MachineEventsHandler(IStockDailyUseClientFactory stockDailyUseClientFactory, IAccessoriesIntegrationClientFactory accessoriesIntegrationClientFactory)
        {
            _stockDailyUseClientFactory = stockDailyUseClientFactory;
            _accessoriesIntegrationClientFactory = accessoriesIntegrationClientFactory;
        }

        /// <summary>
        /// Checks the event type against one if/else chain, so at most one branch runs per event,
        /// and types not listed do nothing. Inside a branch, awaited calls run in the order
        /// written; for a closed location, the stock location is fetched before the notification so
        /// that its Id can be sent.
        /// </summary>
        public async Task OnEventOccured(VendingMachineEvent @event)
        {
            try
            {
                if (@event.EventType == EventType.VendingMachineErrorOccured)
                {
                    // The context object is turned into its string form and parsed again as JSON
                    // into FailureMessageContext; other branches read their contexts the same way.
                    FailureMessageContext failureCtx = JsonConvert.DeserializeObject<FailureMessageContext>(@event.EventContext.ToString());
                    // Fills in the device name only when Data has a NAME key whose value is null
                    // or empty; a missing key stays missing. So {NAME: ""} gets the storage device
                    // name from the stock service, while {NAME: "A1"} is kept as is.
                    if (failureCtx.Data != null && failureCtx.Data.ContainsKey("NAME") && string.IsNullOrEmpty(failureCtx.Data["NAME"]))
                    {
                        failureCtx.Data["NAME"] = await GetStorageDeviceNameAsync(@event).ConfigureAwait(false);
                    }

                    //Only show the pop up on directly user requested operation.
                    if (@event.RequestOperationType != OperationType.ExternalError)
                    {
                        DailyUseNotificationClient.Instance.NotifyVendingMachineError(failureCtx.Token, failureCtx.Data);
                    }

                    // The error is recorded in the stock service for every operation type,
                    // including ExternalError, after any pop-up has been sent; CreateEvent keeps
                    // the description only for this event type.
                    await CreateVendingEventAsync(@event, failureCtx.Description, gn.VendingMachineEventType.VendingMachineError, ev.EventSeverity.Error).ConfigureAwait(false);
                }
                else if (@event.EventType == EventType.VendingMachineLocationUnlocked)
                {
                    // GetLocationIdAsync returns the event's LocationId when it is set and
                    // otherwise looks up the stock location by hardware coordinates.
                    DailyUseNotificationClient.Instance.NotifyLocationUnlocked(@event.PickedItemId, await GetLocationIdAsync(@event).ConfigureAwait(false), @event.LocationRule);
                }
                else if (@event.EventType == EventType.VendingMachineLocationOpened)
                {
                    DailyUseNotificationClient.Instance.NotifyLocationOpened(@event.PickedItemId, await GetLocationIdAsync(@event).ConfigureAwait(false), @event.LocationRule);
                }
                else if (@event.EventType == EventType.VendingMachineLocationCode)
                {
                    DailyUseNotificationClient.Instance.NotifyLocationCode(@event.PickedItemId, await GetLocationIdAsync(@event).ConfigureAwait(false), @event.LocationRule, @event.LocationCode);
                }
                else if (@event.EventType == EventType.VendingMachineFinishStarted)
                {
                    DailyUseNotificationClient.Instance.NotifyFinishStarted(@event.StorageDeviceId);
                }
                else if (@event.EventType == EventType.VendingMachineFinishCompleted)
                {
                    DailyUseNotificationClient.Instance.NotifyFinishCompleted(@event.StorageDeviceId);
                }
                else if (@event.EventType == EventType.VendingMachineLocationClosed)
                {
                    HardwareLocationInformation hd = GetHDInfo(@event);
                    cv.IStockDailyUseClient stockClient = await GetStockClientAsync(@event).ConfigureAwait(false);

                    // Unlike the other lookups, this one passes the event's LocationId along with
                    // the hardware coordinates.
                    IDictionary<string, object> stockLocation = await stockClient.GetStockLocationAsync(hd, @event.LocationId)
                        .ConfigureAwait(false);

                    // The dictionary is read by indexer, so the Id and DeviceId keys must be
                    // present; only their values may be null. A missing key throws, and the outer
                    // catch logs it.
                    DailyUseNotificationClient.Instance.NotifyLocationClosed(@event.PickedItemId, stockLocation["Id"]?.ToString(),
                        @event.LocationRule, @event.EventContext != null ? JsonConvert.DeserializeObject(@event.EventContext.ToString()) : null);

                    // These copies happen before CreateVendingEventAsync. As a result, the
                    // recorded event's StockLocationId and CompartmentAddress both hold the stock
                    // location id, and the stock client and the event's DeviceId use the device id
                    // that the stock service returned.
                    @event.Location = stockLocation["Id"]?.ToString();
                    @event.DeviceId = stockLocation["DeviceId"]?.ToString();

                    await CreateVendingEventAsync(@event, null, gn.VendingMachineEventType.PositionClosedWithoutOpening, ev.EventSeverity.Informational).ConfigureAwait(false);
                }
                else if (@event.EventType == EventType.VendingMachineTakeReception || @event.EventType == EventType.VendingMachineReturnReception)
                {
                    // Take and return presses share one lookup by hardware coordinates and differ
                    // only in which notification gets the location id.
                    cv.IStockDailyUseClient stockClient = await GetStockClientAsync(@event).ConfigureAwait(false);

                    IDictionary<string, object> stockLocation = await stockClient.GetStockLocationAsync(GetHDInfo(@event))
                        .ConfigureAwait(false);

                    if (@event.EventType == EventType.VendingMachineTakeReception)
                    {
                        DailyUseNotificationClient.Instance.NotifyTakePressed(stockLocation["Id"]?.ToString());
                    }
                    else if (@event.EventType == EventType.VendingMachineReturnReception)
                    {
                        DailyUseNotificationClient.Instance.NotifyReturnPressed(stockLocation["Id"]?.ToString());
                    }
                }
                else if (@event.EventType == EventType.VendingMachineStarted)
                {
                    DailyUseNotificationClient.Instance.NotifyRescanConfigurationFinished(@event.Location, @event.StorageDeviceId);
                }
                else if (@event.EventType == EventType.VendingMachineStarting)
                {
                    // The device's configuration is applied in the stock service before the
                    // machine reports Started, and that Started event triggers the rescan-finished
                    // notification.
                    cv.IStockDailyUseClient stockClient = await GetStockClientAsync(@event).ConfigureAwait(false);
                    await stockClient.ApplyConfigurationAsync(@event.StorageDeviceId, @event.Location)
                                     .ConfigureAwait(false);
                }
                else if (@event.EventType == EventType.BarcodeDetected)
                {
                    // Only the first two characters of the scanned text, which is held in
                    // HardwareAddress, are logged. Substring(0, 2) needs at least two characters,
                    // otherwise it throws into the outer catch.
                    VendingMachinesEventSource.Log.DetectedScannedTextData(@event.CustomerId, @event.DeviceId, @event.HardwareAddress.Substring(0, 2), @event.AdapterType.ToString());
                    // The code blocks on the accessories call, so the card data has been handed
                    // over before the scanned-text notification goes out.
                    GetAccessoriesClient().ReceiveCardDataAsync(@event.HardwareAddress).Wait();
                    DailyUseNotificationClient.Instance.NotifyScannedText(@event.HardwareAddress);
                }
                else if (@event.EventType == EventType.LantarioLocationSelected)
                {
                    // For Lantario events, Location holds a data matrix code, not a compartment
                    // address.
                    await ProcessLocationSelectEventAsync(@event).ConfigureAwait(false);
                }
                else if (@event.EventType == EventType.LantarioStockModuleSelected)
                {
                    // Location again holds a data matrix code, but here it names a storage module
                    // instead of a single location.
                    await ProcessStockModuleSelectEventAsync(@event).ConfigureAwait(false);
                }
                else if (@event.EventType == EventType.VendingMachineDispenseStarted)
                {
                    DailyUseNotificationClient.Instance.NotifyDispenseStarted();
                }
                else if (@event.EventType == EventType.VendingMachineDispenseInProgress)
                {
                    DailyUseNotificationClient.Instance.NotifyItemDispenseInProgress(@event.PickedItemId, @event.Location, @event.LocationRule, @event.PickedQuantity);
                }
                else if (@event.EventType == EventType.VendingMachineDispenseCompleted)
                {
                    DailyUseNotificationClient.Instance.NotifyItemDispenseCompleted(@event.PickedItemId, @event.Location, @event.LocationRule, @event.PickedQuantity);
                    // A warning is recorded only when the machine reported a real quantity that
                    // differs from the picked one. For example, picked 3 and real 2 records a
                    // warning with Quantity 2 and ExpectedQuantity 3, while a missing real
                    // quantity records nothing.
                    if (@event.RealQuantity != null && @event.RealQuantity != @event.PickedQuantity)
                    {
                        await CreateVendingEventAsync(@event, null, gn.VendingMachineEventType.PositionMovedWhileDispensingIncorrectAmountOfItems, ev.EventSeverity.Warning).ConfigureAwait(false);
                    }
                }
                else if (@event.EventType == EventType.VendingMachineDispenseFailed)
                {
                    // The failure is always recorded. A second warning follows only when a real
                    // quantity was reported, and the user is notified only after both writes have
                    // finished.
                    await CreateVendingEventAsync(@event, null, gn.VendingMachineEventType.DispenseFailedIncorrectAmountOfItems, ev.EventSeverity.Error).ConfigureAwait(false);
                    if (@event.RealQuantity != null)
                    {
                        await CreateVendingEventAsync(@event, null, gn.VendingMachineEventType.PositionMovedWhileDispensingIncorrectAmountOfItems, ev.EventSeverity.Warning).ConfigureAwait(false);
                    }
                    DailyUseNotificationClient.Instance.NotifyItemDispenseFailed(@event.PickedItemId, @event.Location, @event.LocationRule, @event.PickedQuantity);
                }
                else if (@event.EventType == EventType.VendingMachineDispenseFailedLocationNotFound)
                {
                    // The record is written before the notification, so if recording throws, the
                    // missing-position notification is skipped and the error is logged by the
                    // outer catch.
                    await CreateVendingEventAsync(@event, null, gn.VendingMachineEventType.DispenseFailedMissingPosition, ev.EventSeverity.Error).ConfigureAwait(false);
                    DailyUseNotificationClient.Instance.NotifyItemDispenseFailedMissingPosition(@event.PickedItemId, @event.Location, @event.LocationRule, @event.PickedQuantity);
                }
                else if (@event.EventType == EventType.VendingMachineDispenseCancelled)
                {
                    DailyUseNotificationClient.Instance.NotifyItemDispenseCancelled(@event.PickedItemId, @event.Location, @event.LocationRule, @event.PickedQuantity);
                }
                else if (@event.EventType == EventType.VendingMachineDispensingAreaOpened)
                {
                    DailyUseNotificationClient.Instance.NotifyDispensingAreaOpened();
                }
                else if (@event.EventType == EventType.VendingMachineDispenseFinished)
                {
                    DailyUseNotificationClient.Instance.NotifyDispenseFinished(@event.EventContext != null ? JsonConvert.DeserializeObject(@event.EventContext.ToString()) : null);
                }
                else if (@event.EventType == EventType.VendingMachineLocationLocked)
                {
                    DailyUseNotificationClient.Instance.NotifyLocationLocked(@event.PickedItemId, await GetLocationIdAsync(@event).ConfigureAwait(false), @event.LocationRule);
                }
                else if (@event.EventType == EventType.VendingMachineOperationCancelled)
                {
                    DailyUseNotificationClient.Instance.NotifyVendingMachineActionCanceled();
                }
                else if (@event.EventType == EventType.VendingMachineDoorOpened)
                {
                    DailyUseNotificationClient.Instance.NotifyDoorOpened();
                }
                else if (@event.EventType == EventType.VendingMachineRoloOpenedEvent)
                {
                    DailyUseNotificationClient.Instance.NotifyRoloOpened();
                }
                else if (@event.EventType == EventType.VendingMachineRoloClosedEvent)
                {
                    DailyUseNotificationClient.Instance.NotifyRoloClosed();
                }
                else if (@event.EventType == EventType.VendingMachineModuleShownEvent)
                {
                    // TransactionId must hold a whole number, which is parsed as a long and sent
                    // as the module-shown value. Text that is not a number, or null, throws into
                    // the outer catch.
                    long ts = long.Parse(@event.TransactionId);
                    DailyUseNotificationClient.Instance.NotifyModuleShown(ts);
                }
                else if (@event.EventType == EventType.VendingMachineDoorClosed)
                {
                    DailyUseNotificationClient.Instance.NotifyDoorClosed();
                }
                else if (@event.EventType == EventType.SendSignal)
                {
                    // Custom signals carry their own type, severity, tokens and data in the event
                    // context; they are handled separately because they need the device name
                    // filled in.
                    await ProcessCustomVendingMessageAsync(@event).ConfigureAwait(false);
                }
                else if (@event.EventType == EventType.ItemFetchInProgress)
                {
                    DailyUseNotificationClient.Instance.NotifyFetchInProgress(@event.PickedItemId, @event.LocationId);
                }
            }

            catch (Exception ex)
            {
                //Do not block further operation of the VM.
                VendingMachinesEventSource.Log.Failure(ex);
            }
        }

        /// <summary>
        /// Resolves a scanned data matrix code to one stock location and selects it. If no location
        /// matches, the raw code is sent as scanned text, so the scan still reaches the user.
        /// </summary>
        private async Task ProcessLocationSelectEventAsync(VendingMachineEvent @event)
        {
            string dataMatrixCode = @event.Location;
            // The customer id claim is set on the thread principal before any stock call is made.
            // GetCustomerId returns the event's own CustomerId here, because the event is not
            // null.
            Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(GetCustomerId(@event));
        
            cv.IStockDailyUseClient client = await GetStockClientAsync(@event).ConfigureAwait(false);
        
            StockLocationProxy stockLocation =
                await client.GetStockLocationByLantarioDataMatrixCodeAsync(dataMatrixCode).ConfigureAwait(false);
        
            if (stockLocation == null)
            {
                VendingMachinesEventSource.Log.StockLocationByDataMatrixCodeCannotBeFound(@event.CustomerId, @event.DeviceId, dataMatrixCode);
                DailyUseNotificationClient.Instance.NotifyScannedText(dataMatrixCode);
            }
            else
            {
                VendingMachinesEventSource.Log.DetectedStockLocationByDataMatrixCode(@event.CustomerId, @event.DeviceId, stockLocation.Id, dataMatrixCode);
                DailyUseNotificationClient.Instance.NotifySelectedLocations(new[] { stockLocation.Id });
            }
        }

        /// <summary>
        /// Resolves a data matrix code to a storage module and announces the module first. After
        /// that it selects the module's stock locations in a single notification, and only when
        /// there is at least one; an empty module produces just the module selection.
        /// </summary>
        private async Task ProcessStockModuleSelectEventAsync(VendingMachineEvent @event)
        {
            string dataMatrixCode = @event.Location;
            Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(GetCustomerId(@event));
        
            cv.IStockDailyUseClient client = await GetStockClientAsync(@event).ConfigureAwait(false);

            StorageModuleProxy storageModule =
                await client.GetStorageModuleByLantarioDataMatrixCodeAsync(dataMatrixCode).ConfigureAwait(false);

            if (storageModule == null)
            {
                VendingMachinesEventSource.Log.StorageModuleByDataMatrixCodeCannotBeFound(@event.CustomerId, @event.DeviceId, dataMatrixCode);
                DailyUseNotificationClient.Instance.NotifyScannedText(dataMatrixCode);
            }
            else
            {
                VendingMachinesEventSource.Log.DetectedStorageModuleByDataMatrixCode(@event.CustomerId, @event.DeviceId, storageModule.Id, dataMatrixCode);
                DailyUseNotificationClient.Instance.NotifySelectedModule(storageModule.Id);

                IReadOnlyCollection<StockLocationProxy> stockLocations =
                    await client.GetStockLocationsAsync(storageModule).ConfigureAwait(false);

                if (stockLocations.Any())
                {
                    // The ids are logged as one comma-separated string, for example "12, 15, 17",
                    // along with the module id and the scanned code.
                    VendingMachinesEventSource.Log.DetectedStockLocationsInStorageModule(
                        @event.CustomerId, @event.DeviceId, string.Join(", ", stockLocations.Select(x => x.Id)),
                        storageModule.Id, dataMatrixCode);
                    DailyUseNotificationClient.Instance.NotifySelectedLocations(stockLocations.Select(x => x.Id).ToArray());
                }
            }
        }

        /// <summary>
        /// Sends a custom machine message. Without a context, all four arguments are null.
        /// </summary>
        private async Task ProcessCustomVendingMessageAsync(VendingMachineEvent @event)
        {
            if (@event.EventContext == null)
            {
                DailyUseNotificationClient.Instance.NotifyCustomVendingMessage(null, null, null, null);
            }
            else
            {
                // The name is fetched outside the inner try, so a failed lookup goes to
                // OnEventOccured's catch. Only a payload that cannot be parsed, or a failure while
                // sending, is logged here.
                string storageDeviceName = await GetStorageDeviceNameAsync(@event).ConfigureAwait(false);

                try
                {
                    CustomVendingMachineMessage message =
                        JsonConvert.DeserializeObject<CustomVendingMachineMessage>(@event.EventContext.ToString());

                    // A blank device name leaves Data untouched. Otherwise NAME is always
                    // overwritten, and Data is created first when the payload had none.
                    if (!string.IsNullOrWhiteSpace(storageDeviceName))
                    {
                        if (message.Data == null)
                        {
                            message.Data = new Dictionary<string, string>();
                        }

                        message.Data["NAME"] = storageDeviceName;
                    }

                    // Type and Severity arrive as numbers and are cast to their enums so that the
                    // names are sent. A number with no matching enum member is sent as its digits.
                    DailyUseNotificationClient.Instance.NotifyCustomVendingMessage(message.Tokens, ((CustomVendingMessageType)message.Type).ToString(), ((CustomVendingMessageSeverity)message.Severity).ToString(), message.Data);
                }
                catch (Exception ex)
                {
                    VendingMachinesEventSource.Log.Failure(ex);
                }
            }
        }

        /// <summary>
        /// Avoids a stock call when the event already carries a location id. A blank or whitespace
        /// id counts as absent and leads to a lookup by hardware coordinates.
        /// </summary>
        private async Task<string> GetLocationIdAsync(VendingMachineEvent e)
        {
            if (!String.IsNullOrWhiteSpace(e.LocationId))
            {
                return e.LocationId;
            }
            else
            {
                cv.IStockDailyUseClient stockClient = await GetStockClientAsync(e).ConfigureAwait(false);

                IDictionary<string, object> stockLocation = await stockClient.GetStockLocationAsync(GetHDInfo(e))
                    .ConfigureAwait(false);

                return stockLocation["Id"]?.ToString();
            }
        }

        /// <summary>
        /// Location becomes the compartment address, HardwareAddress the address, and the adapter
        /// type is stored as its integer value. The lookups and CreateEvent both rely on this
        /// mapping.
        /// </summary>
        private HardwareLocationInformation GetHDInfo(VendingMachineEvent me)
        {
            return new HardwareLocationInformation()
            {
                AdapterType = (int)me.AdapterType,
                CompartmentAddress = me.Location,
                Address = me.HardwareAddress,
                CommunicationPort = me.ComPortNumber
            };
        }

        private async Task<string> GetStorageDeviceNameAsync(VendingMachineEvent @event)
        {
            cv.IStockDailyUseClient client = await GetStockClientAsync(@event).ConfigureAwait(false);
            return await client.GetStorageDeviceNameAsync(GetDeviceId(@event), @event.StorageDeviceId).ConfigureAwait(false);
        }

        /// <summary>
        /// Calls the token provider on every use and creates a new stock client for the event's
        /// device, so each helper call in a branch gets its own client.
        /// </summary>
        private async Task<StockDailyUseClient> GetStockClientAsync(VendingMachineEvent @event)
        {
            var token = await TokenProviderFactory.ShopFloorInterfaceInstance
                                  .GetAccessTokenAsync("vending_machines_client",
                                                        "shop_floor_interface_api")
                                  .ConfigureAwait(false);

            return _stockDailyUseClientFactory.Create(GetDeviceId(@event), token);
        }

        private IAccessoriesIntegrationClient GetAccessoriesClient()
        {
            return _accessoriesIntegrationClientFactory.Create();
        }

        #region newEmulatorAPI

        /// <summary>
        /// Falls back to the configured device id only when the event itself is null. A non-null
        /// event whose DeviceId is null returns null.
        /// </summary>
        private static string GetDeviceId(VendingMachineEvent e)
        {
            return e != null ? e.DeviceId : ConnectivitySettings.Instance.DeviceId;
        }

        /// <summary>
        /// Uses the configured customer id only when the event is null; otherwise it returns the
        /// event's CustomerId even when that is zero.
        /// </summary>
        private static int GetCustomerId(VendingMachineEvent e)
        {
            return e != null ? e.CustomerId : SecuritySettings.Instance.CustomerId;
        }

        /// <summary>
        /// Builds the record and sends it in one step. Every caller passes a severity explicitly,
        /// and the default is Informational.
        /// </summary>
        private async Task CreateVendingEventAsync(VendingMachineEvent @event, string description, gn.VendingMachineEventType eventType, ev.EventSeverity severity = ev.EventSeverity.Informational)
        {
            cv.IStockDailyUseClient stockClient = await GetStockClientAsync(@event).ConfigureAwait(false);
            await stockClient.CreateVendingEventAsync(CreateEvent(@event, description, eventType, severity)).ConfigureAwait(false);
        }

        /// <summary>
        /// Quantity is the real quantity when one was reported, otherwise the picked quantity,
        /// while ExpectedQuantity is always the picked quantity. Picked 5 with real 4 gives 4 and
        /// 5; picked 5 with no real quantity gives 5 and 5. User fields come from
        /// Thread.CurrentPrincipal, and each call gets a new GUID id and a UTC timestamp.
        /// </summary>
        private gn.VendingMachineEvent CreateEvent(VendingMachineEvent e, string description, gn.VendingMachineEventType eventType, ev.EventSeverity severity = ev.EventSeverity.Informational)
        {
            HardwareLocationInformation hd = GetHDInfo(e);
            int customerId = GetCustomerId(e);
            string deviceId = GetDeviceId(e);

            gn.VendingMachineEvent @event = new gn.VendingMachineEvent
            {
                Id = Guid.NewGuid().ToString(),
                AdapterType = hd.AdapterType.ToString(),
                CommunicationPort = hd.CommunicationPort,
                Address = hd.Address,
                CompartmentAddress = hd.CompartmentAddress,
                Action = eventType,
                CustomerId = customerId,
                Username = Thread.CurrentPrincipal.GetUserName(),
                UserFullName = Thread.CurrentPrincipal.GetUserFullName(),
                UserGroupName = Thread.CurrentPrincipal.GetRole(),
                DeviceId = deviceId,
                Type = ev.EventType.VendingMachine,
                Severity = severity,
                TimeStamp = DateTimeOffset.UtcNow,
                StockLocationId = e.Location,
                ItemId = e.PickedItemId,
                Quantity = e.RealQuantity ?? e.PickedQuantity,
                ExpectedQuantity = e.PickedQuantity,
                StockLocationRule = e.LocationRule,
                Description = e.EventType == EventType.VendingMachineErrorOccured && !string.IsNullOrEmpty(description) ? description : null
            };

            return @event;
        }

        #endregion
    }
}
