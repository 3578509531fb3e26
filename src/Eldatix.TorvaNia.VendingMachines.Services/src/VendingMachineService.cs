/*
 * Turns each vending-machine command into a VendingMachineRequest and runs it either through a
 * machine emulator or through an adapter from VendingAdaptersCache. Outcomes are sent to the
 * injected IMachineEventsHandler as VendingMachineEvent objects. Most commands go through
 * ProcessAsync, which logs the request, initializes the adapter and then hands the operation to a
 * thread-pool task without waiting for it. Before initializing, missing connection data is looked
 * up in the stock service. Layout retrieval and configuration updates instead await initialization
 * and call the adapter directly. Most failures found on the hardware path end in
 * SendFailureMessage, which builds a Failure event from the adapter's error fields and then clears
 * them.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Eldatix.TorvaNia.VendingMachines.Extensions;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines.Contracts;
using Eldatix.TorvaNia.VendingMachines.Services.Extensions;

namespace Eldatix.TorvaNia.VendingMachines.Services
{
    /// <summary>
    /// Holds no state besides the event handler: adapters come from the shared
    /// VendingAdaptersCache, and emulator mode is read from VendingMachinesSettings.Instance on
    /// every call.
    /// </summary>
    public class VendingMachineService : IVendingMachineService, IDisposable
    {
        /// <summary>
        /// Passed to GetOrCreateAdapter and to the emulator, and waited on synchronously by
        /// PushEvent, so all events sent from this class go to this one handler.
        /// </summary>
        private readonly IMachineEventsHandler _machineEvents;

        public VendingMachineService(IMachineEventsHandler machineEventsHandler)
        {
            _machineEvents = machineEventsHandler;

            // Only logs here; emulator mode is checked again on every operation, so this message
            // reflects the settings at construction time only.
            var vendingMachinesSettings = VendingMachinesSettings.Instance;
            if (vendingMachinesSettings.IsEmulatorEnabled)
            {
                VendingMachinesEventSource.Log.Info(
                    $"Emulator is enabled with settings: {vendingMachinesSettings}");
            }
        }

        /// <summary>
        /// Unlike the void commands, returns the ProcessAsync task, so a caller can await the whole
        /// initialization, including any stock-service lookup; failures caught inside ProcessAsync
        /// arrive as Failure events rather than as exceptions.
        /// </summary>
        public Task InitializeAsync(
            DeviceInfo deviceInfo,
            short comPortNumber,
            string ipAddress,
            string serialNumber,
            short boxNumber,
            int adapterType,
            StorageModuleInfo[] storageModules,
            InitializeReason reason)
            => ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.Initialize,
                comPortNumber: comPortNumber,
                ipAddress: ipAddress,
                boxNumber: boxNumber,
                serialNumber: serialNumber,
                storageModules: storageModules,
                initializeReason: reason));

        /// <summary>
        /// The ProcessAsync task is not awaited, so this returns once ProcessAsync first yields,
        /// and the pick itself runs later on a thread-pool task; ToArray on a null pickLocations
        /// throws ArgumentNullException before any request is built.
        /// </summary>
        public void PickMany(
            short comPortNumber,
            IEnumerable<PickItemLocation> pickLocations,
            int adapterType,
            DeviceType deviceType,
            DeviceInfo deviceInfo,
            bool canCancel,
            string reason)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.PickMany,
                comPortNumber: comPortNumber,
                reason: reason,
                canCancel: canCancel,
                pickLocations: pickLocations.ToArray(),
                deviceType: deviceType));
        }

        /// <summary>
        /// Wraps the single location in a one-element array, so the adapter gets the same
        /// pick-location shape as for PickMany.
        /// </summary>
        public void UnlockCompartment(
            short comPortNumber,
            int adapterType,
            DeviceInfo deviceInfo,
            PickItemLocation itemLocation,
            string reason)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.UnlockCompartment,
                comPortNumber: comPortNumber,
                reason: reason,
                pickLocations: new[] { itemLocation }));
        }

        public void LockCompartment(
            short comPortNumber,
            int adapterType,
            DeviceInfo deviceInfo,
            PickItemLocation pickItemLocation)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.LockCompartment,
                comPortNumber: comPortNumber,
                pickLocations: new[] { pickItemLocation }));
        }

        /// <summary>
        /// Passes only the adapter and device; InitializeAdapterAsync fills in the connection
        /// details from the stock service when the request has neither an IP address nor a serial
        /// number.
        /// </summary>
        public void LockMachine(
            int adapterType,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.LockMachine));
        }

        /// <summary>
        /// Runs through PerformOperation rather than ProcessPickMany, so no ProcessingPickMany or
        /// PickManyFinished events are pushed for it.
        /// </summary>
        public void CancelPickMany(
            int adapter,
            short comPort,
            DeviceInfo deviceInfo,
            IEnumerable<PickItemLocation> pickLocations)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapter,
                deviceInfo: deviceInfo,
                operationType: OperationType.CancelPickMany,
                comPortNumber: comPort,
                pickLocations: pickLocations.ToArray()));
        }

        /// <summary>
        /// The display text travels in temporaryData; with COM port 0, InitializeAdapterAsync takes
        /// the port from the stock service whenever it performs a lookup.
        /// </summary>
        public void ActionRequired(
            int adapterType,
            string displayMessage,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.ActionRequired,
                comPortNumber: 0,
                temporaryData: displayMessage));
        }

        public void ActionDone(
            int adapterType,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.ActionDone,
                comPortNumber: 0));
        }

        /// <summary>
        /// The column id is carried in locationId rather than in the pick locations.
        /// </summary>
        public void ShowModule(
            int adapter,
            string columnId,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapter,
                deviceInfo: deviceInfo,
                operationType: OperationType.ShowModule,
                comPortNumber: 0,
                locationId: columnId));
        }

        /// <summary>
        /// Encodes the dispose flag as reason "dispose" (null otherwise) and sends the serial
        /// number as locationId; Finish(t, info, "SN1", true) yields reason "dispose" and
        /// locationId "SN1".
        /// </summary>
        public void Finish(
            int adapterType,
            DeviceInfo deviceInfo,
            string serialNo,
            bool dispose)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.Finish,
                comPortNumber: 0,
                reason: dispose ? "dispose" : null,
                locationId: serialNo));
        }

        public void RetrieveDoorStatus(
            int adapter,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapter,
                deviceInfo: deviceInfo,
                operationType: OperationType.RetrieveDoorsStatus,
                comPortNumber: 0));
        }

        /// <summary>
        /// Each tracking, door and rolo cancel is queued as its own request and its own Task.Run,
        /// with nothing in this class linking it to the task it cancels.
        /// </summary>
        public void TrackDoorStatus(
            int adapterType,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.TrackDoorStatus,
                comPortNumber: 0));
        }

        public void CancelTrackDoorStatus(
            int adapterType,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.CancelTrackDoorStatus,
                comPortNumber: 0));
        }

        /// <summary>
        /// When the adapter returns false for OpenDoor, PerformOperation logs a dedicated message
        /// and uses it as the Failure description if the adapter set none.
        /// </summary>
        public void OpenDoor(
            int adapterType,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.OpenDoor,
                comPortNumber: 0));
        }

        public void CancelOpenDoor(
            int adapterType,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.CancelOpenDoor,
                comPortNumber: 0));
        }

        /// <summary>
        /// A false result gets the same dedicated OpenRolo message handling in PerformOperation as
        /// OpenDoor does.
        /// </summary>
        public void OpenRolo(int adapterType, DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.OpenRolo,
                comPortNumber: 0));
        }

        public void CancelOpenRolo(
            int adapterType,
            DeviceInfo deviceInfo)
        {
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.CancelOpenRolo,
                comPortNumber: 0));
        }

        public void LocationLightOn(
            int adapterType,
            string location,
            string itemIdentification,
            DeviceInfo deviceInfo)
        {
            // Builds one pick location from the location string and the item id, with the fixed
            // reason "Show".
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.LocationLightOn,
                comPortNumber: 0,
                reason: "Show",
                pickLocations: new[] { new PickItemLocation { Location = location, ItemIdentification = itemIdentification } }));
        }

        public void PositionLightOn(
            int adapterType,
            ICollection<int> positions,
            DeviceInfo deviceInfo)
        {
            // Positions are copied into an int array in temporaryData; null positions throw
            // ArgumentNullException from ToArray.
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.PositionLightOn,
                comPortNumber: 0,
                temporaryData: positions.ToArray()));
        }

        /// <summary>
        /// Awaits initialization, then reads the layout file the adapter names and returns its
        /// ';'-separated entries, or null. The cast to ILantarioAdapter sits outside the try, so an
        /// adapter of another kind throws InvalidCastException to the caller with no Failure event.
        /// </summary>
        public async Task<string[]> GetLantarioLayoutAsync(int adapterType, DeviceInfo deviceInfo)
        {
            var request = VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.Initialize);

            var adapter = (ILantarioAdapter) VendingAdaptersCache.Instance.GetOrCreateAdapter(request.AdapterType, request.DeviceInfo,
                _machineEvents);
            bool hasFailed = false;
            // LantarioLayoutException is left out by the filter below. It propagates to the caller,
            // and no Failure event is sent because hasFailed stays false.
            try
            {
                // Awaited inline rather than queued, because the layout path is only asked for
                // after initialization has finished.
                if (!await InitializeAdapterAsync(request, adapter).ConfigureAwait(false))
                {
                    VendingMachinesEventSource.Log.Failure(
                        $"Failed to initialize adapter {request.AdapterType} on com port {request.ComPortNumber}, ip {request.IPAddress}, box '{request.BoxNumber}'");
                    hasFailed = true;
                    return null;
                }

                var layoutFile = adapter.GetLayoutConfiguration();

                // An empty path or a missing file returns null without logging or a Failure event,
                // because hasFailed stays false.
                if (string.IsNullOrWhiteSpace(layoutFile) || !File.Exists(layoutFile))
                {
                    return null;
                }
                var content = File.ReadAllText(layoutFile);
                // Content "A1;A2;;B1;" gives ["A1","A2","B1"]; RemoveEmptyEntries drops empty
                // pieces but keeps whitespace-only ones.
                var layout = content.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                // The file is deleted after reading, so a later call returns null unless
                // GetLayoutConfiguration names a file that exists again.
                File.Delete(layoutFile);

                // The log gets the raw, unsplit file content.
                VendingMachinesEventSource.Log.LantarioLayoutReady(deviceInfo.CustomerId, deviceInfo.DeviceId,
                    deviceInfo.StorageDeviceId, content);

                return layout;
            }
            catch (Exception ex) when (!(ex is LantarioLayoutException))
            {
                hasFailed = true;
                VendingMachinesEventSource.Log.Failure(ex.ToString());
                return null;
            }
            finally
            {
                if (hasFailed)
                {
                    // A null ErrorDescription becomes an empty string; ClearErrors afterwards
                    // keeps these errors from being reported again by a later failure on the same
                    // adapter instance.
                    SendFailureMessage(request, adapter.ErrorToken, adapter.ErrorDescription ?? string.Empty, adapter.ErrorData);
                    adapter.ClearErrors();
                }
            }
        }

        public void RescanConfiguration(
            int adapterType,
            IEnumerable<string> modules,
            DeviceInfo deviceInfo)
        {
            // Module ids are joined with ';' into the Location of one pick location: ["M1","M2"]
            // becomes "M1;M2", an empty list becomes "", and null gives a null Location.
            ProcessAsync(VendingMachineRequest.Create(
                adapterType: adapterType,
                deviceInfo: deviceInfo,
                operationType: OperationType.RescanConfiguration,
                comPortNumber: 0,
                pickLocations: new[] { new PickItemLocation { Location = modules == null ? null : String.Join(";", modules) } }));
        }

        public async Task UpdateConfigurationAsync(
            DeviceInfo deviceInfo,
            int adapterType,
            string serialNumber,
            StorageModuleInfo[] storageModules)
        {
            // In emulator mode no adapter is touched: only the adapter type, the serial number and
            // each module's id, location count and control flag are logged, and a null module
            // array logs an empty count.
            if (VendingMachinesSettings.Instance.IsEmulatorEnabled)
            {
                VendingMachinesEventSource.Log.Info(
                    $"Emulating UpdateConfiguration for adapter={adapterType}, serialNo={serialNumber}");
                VendingMachinesEventSource.Log.Info(
                    $"Emulating UpdateConfiguration: modulesCount={storageModules?.Length}");
                if (storageModules?.Any() == true)
                {
                    foreach (var module in storageModules)
                    {
                        VendingMachinesEventSource.Log.Info(
                            $"Emulating UpdateConfiguration: moduleId={module.Id}, locationsCount={module.LocationsCount}, isControlled={module.IsControlled}");
                    }
                }

                return;
            }

            var request = VendingMachineRequest.Create(
                    adapterType: adapterType,
                    deviceInfo: deviceInfo,
                    operationType: OperationType.UpdateConfiguration,
                    comPortNumber: 0,
                    locationId: serialNumber);

            // Cast outside the try, so an adapter of another kind, or an exception from
            // GetOrCreateAdapter, reaches the caller directly with no Failure event.
            var adapter = (IGalritoAdapter)VendingAdaptersCache.Instance.GetOrCreateAdapter(request.AdapterType, request.DeviceInfo,
                _machineEvents);
            bool hasFailed = false;
            try
            {
                bool isOk = await InitializeAdapterAsync(request, adapter).ConfigureAwait(false);
                if (!isOk)
                {
                    VendingMachinesEventSource.Log.Failure(
                        $"Failed to initialize adapter {request.AdapterType} on com port {request.ComPortNumber}, ip {request.IPAddress}, box '{request.BoxNumber}'");
                    hasFailed = true;
                    return;
                }

                // Reached only after initialization succeeded; exceptions from it are caught below
                // and turned into a Failure event.
                adapter.UpdateConfiguration(serialNumber, storageModules);
            }
            catch (Exception ex)
            {
                // Unlike GetLantarioLayoutAsync, every exception type is caught here, so failures
                // from initialization or UpdateConfiguration never reach the caller as exceptions.
                hasFailed = true;
                VendingMachinesEventSource.Log.Failure(ex.ToString());
                return;
            }
            finally
            {
                if (hasFailed)
                {
                    SendFailureMessage(request, adapter.ErrorToken, adapter.ErrorDescription ?? string.Empty, adapter.ErrorData);
                    adapter.ClearErrors();
                }
            }
        }

        /// <summary>
        /// Dispatches the void commands and InitializeAsync: either to the emulator, or to adapter
        /// initialization followed by a background operation. Its task completes when
        /// initialization is done, not when the queued operation finishes.
        /// </summary>
        private async Task ProcessAsync(VendingMachineRequest request)
        {
            string exceptionMessage = string.Empty;
            LogOperation(request);
            // HasDevelopmentEmulator returns false for every type, so whenever the emulator is
            // enabled this branch handles the request.
            if (VendingMachinesSettings.Instance.IsEmulatorEnabled
                && !HasDevelopmentEmulator(request.AdapterType))
            {
                if (request.AdapterType != AdapterType.NoAdapter)
                {
                    // An emulated Initialize for a real adapter type ends here without any event;
                    // only NoAdapter goes on into the emulator with Initialize.
                    if (request.OperationType == OperationType.Initialize)
                    {
                        return;
                    }
                    // This process-wide flag is set for every emulated operation on any adapter
                    // type except NoAdapter, not only for Lantario adapters.
                    NorteTorSettings.Instance.IsTest = true;
                }

                if (IsApex(request.AdapterType))
                {
                    // Apex types have one emulator entry point for all operations, rescans
                    // included.
                    MachineEmulator.RunForApex(request, _machineEvents);
                }
                else
                {
                    // Only the Lista2023, Lantario and Ahno families emulate a rescan. Other
                    // non-Apex types produce no event for it.
                    if (request.OperationType == OperationType.RescanConfiguration)
                    {
                        if (request.AdapterType == AdapterType.Lista2023)
                        {
                            MachineEmulator.SendLista2023Configuration(request, _machineEvents);
                        }
                        else if (request.AdapterType.IsLantarioType())
                        {
                            MachineEmulator.SendLantarioASKFamilyConfiguration(request, _machineEvents);
                        }
                        else if (request.AdapterType == AdapterType.AhnoDual || request.AdapterType == AdapterType.AhnoSolo)
                        {
                            MachineEmulator.SendAhnoConfiguration(request, _machineEvents);
                        }
                    }
                    else
                    {
                        // All other non-Apex operations, including Initialize for NoAdapter, go to
                        // the generic emulator.
                        MachineEmulator.RunForOperation(request.OperationType, request, _machineEvents);
                    }
                }
                return;
            }

            bool hasFailed = false;
            // Declared outside the try so the failure report below can still use it; if
            // GetOrCreateAdapter throws it stays null, and the null-conditional accesses then give
            // a null token and error data.
            IMachineAdapter adapter = null;

            try
            {
                adapter = VendingAdaptersCache.Instance.GetOrCreateAdapter(request.AdapterType, request.DeviceInfo,
                    _machineEvents);
                // For an Initialize request this awaited call is the whole operation, and nothing
                // is queued afterwards.
                if (!await InitializeAdapterAsync(request, adapter).ConfigureAwait(false))
                {
                    VendingMachinesEventSource.Log.Failure(
                        $"Failed to initialize adapter {request.AdapterType} on com port {request.ComPortNumber}, ip {request.IPAddress}, box '{request.BoxNumber}'");
                    hasFailed = true;
                }
                else if (request.OperationType != OperationType.Initialize)
                {
                    if (request.OperationType == OperationType.PickMany)
                    {
                        // Not awaited: ProcessAsync returns before the pick finishes, and
                        // ProcessPickMany reports its own failures, so those never reach the
                        // hasFailed check below.
                        Task.Run(() => ProcessPickMany(request, adapter));
                    }
                    else
                    {
                        Task.Run(() => PerformOperation(request, adapter));
                    }
                }
            }
            catch (Exception ex)
            {
                hasFailed = true;
                VendingMachinesEventSource.Log.Failure(ex.ToString());
            }

            if (hasFailed)
            {
                // exceptionMessage is still empty here, so without an adapter description the
                // event carries an empty description; a null token becomes "Failure" in
                // SendFailureMessage.
                SendFailureMessage(request, adapter?.ErrorToken, adapter?.ErrorDescription ?? exceptionMessage, adapter?.ErrorData);
                adapter?.ClearErrors();
            }
        }

        private bool HasDevelopmentEmulator(AdapterType adapterType)
        {
            return false;
        }

        /// <summary>
        /// Runs on a thread-pool task for every operation except PickMany and Initialize; succeeded
        /// starts as true, so only a false return or an exception produces a Failure event.
        /// </summary>
        private void PerformOperation(
            VendingMachineRequest request,
            IMachineAdapter adapter)
        {
            string messageError = string.Empty;
            bool succeeded = true;
            try
            {
                succeeded = adapter.PerformOperation(
                    operationType: request.OperationType,
                    operationSettings: request.GetPickSettings());

                // Only OpenDoor and OpenRolo get a specific message; a false result for any other
                // operation is reported with an empty description unless the adapter supplies one.
                if (!succeeded &&
                    request.OperationType == OperationType.OpenDoor)
                {
                    messageError = $"{request.DeviceInfo.DeviceId}: OpenDoors error in adapter {request.AdapterType} on IP {request.IPAddress}, box {request.BoxNumber}";
                    VendingMachinesEventSource.Log.Failure(messageError);
                }
                if (!succeeded &&
                    request.OperationType == OperationType.OpenRolo)
                {
                    messageError = $"{request.DeviceInfo.DeviceId}: OpenRolo error in adapter {request.AdapterType} on IP {request.IPAddress}, box {request.BoxNumber}";
                    VendingMachinesEventSource.Log.Failure(messageError);
                }
            }
            catch (Exception ex)
            {
                // messageError is not set on this path, so the description falls back to the
                // adapter's error text or to an empty string.
                succeeded = false;
                VendingMachinesEventSource.Log.Failure(ex.ToString());
            }

            if (!succeeded)
            {
                SendFailureMessage(request, adapter.ErrorToken, adapter.ErrorDescription ?? messageError, adapter.ErrorData);
                adapter.ClearErrors();
            }
        }

        /// <summary>
        /// Runs on a thread-pool task. Robot devices that are not Apex get a ProcessingPickMany
        /// event before the pick and a PickManyFinished event after it, and a failure sends a
        /// Failure event instead of PickManyFinished.
        /// </summary>
        private void ProcessPickMany(
            VendingMachineRequest request,
            IMachineAdapter adapter)
        {
            string messageError = string.Empty;

            bool hasFailed = false;
            if (request.DeviceType == DeviceType.Robot
                && !IsApex(request.AdapterType))
            {
                // Sent through PushEvent, which blocks, so the pick starts only after the handler
                // has finished with this event.
                PushEvent(new VendingMachineEvent
                {
                    AdapterType = request.AdapterType,
                    EventType = EventType.ProcessingPickMany,
                    Claims = request.Claims
                });
            }

            try
            {
                if (!adapter.PickMany(request.GetPickSettings()))
                {
                    messageError =
                        $"PickMany error in adapter {request.AdapterType} on com port {request.ComPortNumber}";
                    VendingMachinesEventSource.Log.Failure(messageError);
                    hasFailed = true;
                }
            }
            catch (Exception ex)
            {
                // A false result and an exception use the same message, which becomes the Failure
                // description when the adapter has none.
                hasFailed = true;
                messageError = $"PickMany error in adapter {request.AdapterType} on com port {request.ComPortNumber}";
                VendingMachinesEventSource.Log.Failure(messageError);
                VendingMachinesEventSource.Log.Failure(ex.ToString());
            }

            if (hasFailed)
            {
                SendFailureMessage(request, adapter.ErrorToken, adapter.ErrorDescription ?? messageError, adapter.ErrorData);
                adapter.ClearErrors();
                return;
            }

            if (request.DeviceType == DeviceType.Robot
                && !IsApex(request.AdapterType))
            {
                // GetContext is read only after a successful pick, so this event carries whatever
                // context the adapter holds at that point.
                PushEvent(new VendingMachineEvent
                {
                    AdapterType = request.AdapterType,
                    EventType = EventType.PickManyFinished,
                    Claims = request.Claims,
                    EventContext = adapter.GetContext()
                });
            }
        }

        /// <summary>
        /// Builds InitializeSettings from the request, with a null InitializeReason sent as
        /// Unspecified. Returns true at once when the adapter reports itself initialized for these
        /// settings, and otherwise returns the result of Initialize. Exceptions from the stock
        /// lookup go to the caller.
        /// </summary>
        private async Task<bool> InitializeAdapterAsync(VendingMachineRequest request, IMachineAdapter adapter)
        {
            var initializeSettings = new InitializeSettings
            {
                CustomerId = request.DeviceInfo.CustomerId,
                DeviceId = request.DeviceInfo.DeviceId,
                StorageDeviceId = request.DeviceInfo.StorageDeviceId,
                Reason = request.InitializeReason ?? InitializeReason.Unspecified,
                ComPortNo = request.ComPortNumber,
                IPAddress = request.IPAddress,
                SerialNo = request.SerialNumber,
                BoxNumber = request.BoxNumber,
                Claims = request.Claims,
                StorageModules = request.StorageModules,
            };

            // Uses IsNullOrEmpty, so a whitespace-only IP or serial counts as present and skips
            // the lookup, while the fill-in below treats whitespace as missing.
            bool hasSerialNumberOrIp = !String.IsNullOrEmpty(request.IPAddress) || !String.IsNullOrEmpty(request.SerialNumber);

            if (!hasSerialNumberOrIp)
            {
                // No SerialNumber or IPAddress was sent down to the service from the client - if we do, we already have all the information we need
                // Otherwise we need to retrieve the information from the stock service

                System.Threading.Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(request.DeviceInfo.CustomerId);

                // Gets an access token for the shop-floor interface scope and a stock client for
                // the device before querying its storage devices.
                var client = new StockDailyUseClientFactory().Create(
                    deviceId: request.DeviceInfo.DeviceId,
                    accessToken: await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync(
                        client: "vending_machines_client",
                        scope: "shop_floor_interface_api"
                        ).ConfigureAwait(false)
                );

                var storageDeviceInfo =
                    await client.GetStorageDevicesAsync(request.DeviceInfo.DeviceId, storageDeviceId: request.DeviceInfo.StorageDeviceId).ConfigureAwait(false);

                // A null result or any count other than one throws: null?.Count() is null, which
                // is not equal to 1, and two matching storage devices also throw.
                if (storageDeviceInfo?.Count() != 1)
                {
                    throw new Exception("Cannot find storageDeviceInfo for storageDeviceId='" +
                                        request.DeviceInfo.StorageDeviceId + "'");
                }

                var storage = storageDeviceInfo.First();
                // The chained assignments write the resolved values into both the settings and the
                // request, so later logs and failure events show them. IP and serial keep the
                // request values unless blank, and the box number always comes from storage. The
                // port is kept only when positive: request port 0 with storage port 5 gives 5, and
                // request port 3 stays 3.
                initializeSettings.IPAddress = request.IPAddress = String.IsNullOrWhiteSpace(request.IPAddress) ? storage.IPAddress : request.IPAddress;
                initializeSettings.SerialNo = request.SerialNumber = String.IsNullOrWhiteSpace(request.SerialNumber) ? storage.SerialNumber : request.SerialNumber;
                initializeSettings.BoxNumber = request.BoxNumber = storage.BoxNumber;
                initializeSettings.ComPortNo = request.ComPortNumber = request.ComPortNumber > 0 ? request.ComPortNumber : storage.CommunicationPort;
            }

            // When the adapter reports true, Initialize is skipped, so repeated commands on the
            // same adapter do not reinitialize it.
            if (adapter.IsInitialized(initializeSettings))
            {
                return true;
            }

            return adapter.Initialize(initializeSettings);
        }

        private void SendFailureMessage(VendingMachineRequest request, string token, string description, Dictionary<string, string> data)
        {
            // A missing adapter token becomes the name of EventType.Failure.
            token = token ?? EventType.Failure.ToString();

            // Token, description and error data are serialized to JSON and sent as the event
            // context.
            var failureMessageContext = JsonConvert.SerializeObject(new FailureMessageContext { Token = token, Description = description, Data = data });

            // HardwareAddress and Location come from the first pick location only, with its
            // LocationId preferred over Location; both stay null when the request has no pick
            // locations.
            var eventArgs = new VendingMachineEvent
            {
                EventType = EventType.Failure,
                DeviceId = request.DeviceInfo.DeviceId,
                CustomerId = request.DeviceInfo.CustomerId,
                StorageDeviceId = request.DeviceInfo.StorageDeviceId,
                AdapterType = request.AdapterType,
                HardwareAddress = request.PickLocations?.FirstOrDefault()?.HardwareAddress,
                Location = request.PickLocations?.FirstOrDefault()?.LocationId ?? request.PickLocations?.FirstOrDefault()?.Location,
                RequestOperationType = request.OperationType,
                ComPortNumber = request.ComPortNumber,
                EventContext = failureMessageContext,
                Claims = request.Claims,
            };

            PushEvent(eventArgs);
        }

        /// <summary>
        /// Blocks the calling thread until the handler's task completes; an exception thrown by the
        /// handler surfaces to the caller wrapped in an AggregateException.
        /// </summary>
        void PushEvent(VendingMachineEvent @event)
        {
            _machineEvents.OnEventOccured(@event).Wait();
        }

        /// <summary>
        /// Exactly these three types count as Apex: they skip the robot pick events and use
        /// RunForApex when emulated.
        /// </summary>
        private bool IsApex(AdapterType adapterType)
        {
            switch (adapterType)
            {
                case AdapterType.ApexNonRobotic:
                case AdapterType.ApexRobotic:
                case AdapterType.ApexNonRoboticWithTorque:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs before the emulator check, so emulated requests are logged too. An Initialize with
        /// CanCancel false and reason R logs "Initialize (with canCancel=false) (reason: R)" under
        /// the header "Type (customer, device, storage)".
        /// </summary>
        private void LogOperation(VendingMachineRequest request)
        {
            var machineHeader =
                $"{request.AdapterType} ({request.DeviceInfo.CustomerId}, {request.DeviceInfo.DeviceId}, {request.DeviceInfo.StorageDeviceId})";
            string message = request.OperationType.ToString();
            if (!request.CanCancel)
            {
                message += " (with canCancel=false)";
            }

            if (request.OperationType == OperationType.Initialize)
            {
                message += $" (reason: {request.InitializeReason})";
            }

            VendingMachinesEventSource.Log.VendingRequested(
                request.DeviceInfo.DeviceId,
                machineHeader,
                message,
                request.ConnectionInfo(),
                request.PickInfo());
        }

        /// <summary>
        /// Disposes the shared VendingAdaptersCache.Instance that every call here gets adapters
        /// from, rather than anything owned only by this object.
        /// </summary>
        public void Dispose()
        {
            VendingAdaptersCache.Instance.Dispose();
        }
    }
}
