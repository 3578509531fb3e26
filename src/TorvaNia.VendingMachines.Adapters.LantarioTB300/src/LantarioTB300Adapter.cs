/*
 * Drives one cabinet-style vending machine over TCP, covering initialization, bulk dispensing,
 * door and rolo control, location lighting, wake-up and layout rescans. Every hardware operation
 * takes the shared per-endpoint lock from ControlSocketHandler and opens its own TCPAgent, which
 * it disposes when done. Each operation polls the device state through the shared StatusRecHelper
 * and reports progress by firing events. Unsolicited device messages arrive through the
 * control-socket callback registered during initialization. OnInitialize must run first, because
 * it sets the address, port and serial number and creates the state helper that the other
 * operations read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Contracts;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;
using Log = Eldatix.TorvaNia.VendingMachines.CrossCutting.VendingMachinesEventSource;
using Polly;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    /// <summary>
    /// Adapter for one machine identified by IP address, port and serial number. The serial number
    /// also lets it tell its own control messages apart from those of other cabinets on the same
    /// socket.
    /// </summary>
    public class LantarioTB300Adapter : AdapterBase, ILantarioAdapter
    {
        /// <summary>
        /// Stays null until OnInitialize validates the settings. TCPConnect and IsInitialized treat
        /// a blank value as "not initialized".
        /// </summary>
        private string IPAddress = null;
        /// <summary>
        /// Starts at the configured default port and is replaced by ValidateSocketProperties during
        /// initialization.
        /// </summary>
        private int TCPPortNo = LantarioTB300Settings.Instance.PortNo;
        private long SerialNumber = 0;

        /// <summary>
        /// Set by CancelPickMany and polled inside the dispense loop and the pick-status wait.
        /// PickMany resets it at the start of each run.
        /// </summary>
        private bool _cancelPickManyRequested = false;
        /// <summary>
        /// Each of these sources is replaced at the start of its operation, so a Cancel call only
        /// affects the run that is currently in progress.
        /// </summary>
        private CancellationTokenSource _cancelOpenDoor;
        private CancellationTokenSource _cancelOpenRolo;
        private CancellationTokenSource _cancelLocationLight;
        private CommandBuilder _commandBuilder;
        private ProtocolCompiler _protocolCompiler;
        private ControlSocketRegistration _controlSocketRegistration = null;
        private StatusRecHelper _state = null;

        /// <summary>
        /// Collects per-location results of the last mass dispense. GetContext exposes them, and a
        /// non-empty set turns some failures into partial success.
        /// </summary>
        private PickTransactions _pickTransactions;
        /// <summary>
        /// Maps the dispense id sent with each ISSUE command to its pick location, so dispense
        /// reports arriving on the control socket can be logged with item details.
        /// </summary>
        private Dictionary<int, PickItemLocation> _dispensePickLocations;

        public LantarioTB300Adapter()
        {
            _commandBuilder = new CommandBuilder();
            // The protocol compiler logs through LogInfoWithXmlCompressor, which shortens long
            // multi-line messages.
            _protocolCompiler = new ProtocolCompiler(null, null, (Action<string>)LogInfoWithXmlCompressor);
            _pickTransactions = new PickTransactions();
            _dispensePickLocations = new Dictionary<int, PickItemLocation>();
        }

        /// <summary>
        /// Order matters here: the device applications are started, then the socket settings are
        /// validated and stored, then the control callback is registered, and only then is the
        /// state helper built with the validated serial number.
        /// </summary>
        protected override bool OnInitialize(InitializeSettings settings)
        {
            base.OnInitialize(settings);
            // In test mode no machine application is started. Otherwise a failure to start one
            // aborts initialization, and its message becomes the error description.
            if(!Eldatix.TorvaNia.Configuration.LantarioTB300Settings.Instance.IsTest && !ProcessManager.StartMachineApplications(DeviceId, out string message))
            {
                ErrorDescription = message;
                return false;
            }
            if (!ValidateSocketProperties(settings, out IPAddress, out TCPPortNo, out SerialNumber, out string validationMessage))
            {
                ErrorDescription = validationMessage;
                Log.Log.Failure(ErrorDescription);
                return false;
            }
            // Drops the earlier registration before registering again, so reinitializing with a
            // new address leaves the adapter with one current callback registration.
            ControlSocketHandler.Instance.Unregister(_controlSocketRegistration);
            _controlSocketRegistration = ControlSocketHandler.Instance.Register(IPAddress, TCPPortNo, SerialNumber, ControlEventReceived);
            _state = new StatusRecHelper(GetName(), _commandBuilder.CommandSTATE(), SerialNumber);
            Log.Log.Info($"{GetName()} is initialized with '{IPAddress}' / Port:{TCPPortNo} / SerialNo:{SerialNumber}");
            return true;
        }

        /// <summary>
        /// Reports "not initialized" whenever the request names a different endpoint or serial
        /// number, which forces a full reinitialize with the new values.
        /// </summary>
        public override bool IsInitialized(InitializeSettings request)
        {
            if (string.IsNullOrWhiteSpace(IPAddress) ||
                !string.IsNullOrWhiteSpace(request.IPAddress) && (!string.Equals(IPAddress, NetHelper.GetIPAddress(request.IPAddress), StringComparison.Ordinal) || TCPPortNo != GetPortNo(request)) ||
                !string.IsNullOrWhiteSpace(request.SerialNo) && !string.Equals(request.SerialNo, SerialNumber.ToString(), StringComparison.Ordinal))
            {
                //if is not initialized with current params then reinitialize need run
                return false;
            }
            bool isInitialized = base.IsInitialized(request);
            // Selecting the machine triggers a wake-up in the background without delaying the
            // answer. WakeUpDevice re-validates the request and skips itself if it no longer
            // matches.
            if (isInitialized && request.Reason == InitializeReason.VendingMachineSelection)
            {
                Task.Run(() => WakeUpDevice(request));
            }
            return isInitialized;
        }

        /// <summary>
        /// Validates given initialization settings.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="ipAddress">valid IP address</param>
        /// <param name="port">valid port number</param>
        /// <param name="serialNumber">valid serial number</param>
        /// <returns></returns>
        private bool ValidateSocketProperties(InitializeSettings settings, out string ipAddress, out int port, out long serialNumber, out string validationMessage)
        {
            // Out values are reset first, so callers get zeros and null on failure. The port
            // itself is not validated, only derived.
            ipAddress = null;
            port = 0;
            serialNumber = 0;
            // IP Address
            if (string.IsNullOrWhiteSpace(settings.IPAddress) || !NetHelper.IsIPAddressValid(settings.IPAddress))
            {
                validationMessage = $"{GetName()}: IP address '{settings.IPAddress}' is invalid.";
                return false;
            }
            // Serial number
            if (string.IsNullOrWhiteSpace(settings.SerialNo)
                || !long.TryParse(settings.SerialNo, out long _serialNumber))
            {
                validationMessage = $"{GetName()}: Serial number '{settings.SerialNo}' is invalid.";
                return false;
            }
            // Besides filling the outputs, a successful call also writes the parsed serial number
            // into the command builder. This happens on every successful call, including the one
            // made from WakeUpDevice.
            ipAddress = NetHelper.GetIPAddress(settings.IPAddress);
            port = GetPortNo(settings);
            serialNumber = _serialNumber;
            _commandBuilder.SerialNumber = _serialNumber;
            validationMessage = null;
            return true;
        }

        /// <summary>
        /// Port precedence is an explicit positive ComPortNo first, then a port NetHelper finds in
        /// the IP address string, then the configured default. For example, ComPortNo 0 with no
        /// port in the address falls back to LantarioTB300Settings.PortNo.
        /// </summary>
        private static int GetPortNo(InitializeSettings settings)
        {
            return settings.ComPortNo > 0 ? (int)settings.ComPortNo : NetHelper.GetPortNo(settings.IPAddress) ?? LantarioTB300Settings.Instance.PortNo;
        }

        /// <summary>
        /// Only the operations that later dereference a pick location have their locations
        /// validated. The others need no location.
        /// </summary>
        private void ValidateSettings(OperationType operationType, PickOperationSettings operationSettings)
        {
            switch (operationType)
            {
                case OperationType.Lock:
                case OperationType.LocationLightOn:
                case OperationType.RescanConfiguration:
                    {
                        ValidatePickLocations(operationSettings, false, false, GetName());
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Dispatches a single operation and returns its success flag. Only the first pick location
        /// in the settings is used.
        /// </summary>
        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            ValidateSettings(operationType, operationSettings);

            // Null when the settings have no locations. The cases that use it are exactly the ones
            // ValidateSettings checks.
            var location = operationSettings.PickLocations?.FirstOrDefault();

            switch (operationType)
            {
                case OperationType.Lock:
                    {
                        return Lock(location.HardwareAddress, location.Location);
                    }
                case OperationType.RescanConfiguration:
                    {
                        return RescanConfiguration(location);
                    }
                case OperationType.LocationLightOn:
                    {
                        return LocationLightOn(location.Location);
                    }
                case OperationType.CancelPickMany:
                    {
                        return CancelPickMany();
                    }
                case OperationType.CancelOpenDoor:
                    {
                        return CancelOpenDoor();
                    }
                case OperationType.CancelOpenRolo:
                    {
                        return CancelOpenRolo();
                    }
                case OperationType.CloseRolo:
                    {
                        return OpenRoloInternal();
                    }
                case OperationType.OpenDoor:
                    {
                        return OpenDoorsInternal();
                    }
                case OperationType.Nop:
                case OperationType.AdjustInventory:
                    {
                        //used to lock transaction interface.
                        return true;
                    }
                default:
                    throw new ArgumentNullException($"{GetName()}: Invalid argument {nameof(operationType)}");
            }
        }

        /// <summary>
        /// Validates that all locations are present before dispensing, then clears any earlier
        /// cancel request so a cancel from a previous run does not stop this one.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, true, true, GetName());

            _cancelPickManyRequested = false;

            return MassDispenseSimple(operationSettings.PickLocations);
        }

        public override object GetContext()
        {
            return _pickTransactions.GetContextData();
        }

        /// <summary>
        /// Only raises the flag. The running dispense notices it at its next check and reports the
        /// remaining locations as cancelled.
        /// </summary>
        private bool CancelPickMany()
        {
            _cancelPickManyRequested = true;
            Log.Log.Info($"{GetName()}: Cancel pickMany operation is requested.");
            return true;
        }

        /// <summary>
        /// A no-op if no door operation has started yet. Otherwise the running OpenDoorsInternal
        /// sees the token and returns true.
        /// </summary>
        private bool CancelOpenDoor()
        {
            _cancelOpenDoor?.Cancel();
            Log.Log.Info($"{GetName()}: Cancel openDoor operation is requested.");
            return true;
        }

        private bool CancelOpenRolo()
        {
            _cancelOpenRolo?.Cancel();
            Log.Log.Info($"{GetName()}: Cancel openRolo operation is requested.");
            return true;
        }

        /// <summary>
        /// Acquiring and releasing the endpoint lock means this returns only once no other
        /// operation on the same socket holds it.
        /// </summary>
        private bool Lock(string hardwareAddress, string location)
        {
            lock (ControlSocketHandler.Instance.RetrieveLock(IPAddress, TCPPortNo))
            {
                Log.Log.Info($"{GetName()}: Lock operation succeeded for '{hardwareAddress}' (location: {location}).");
                return true;
            }
        }

        /// <summary>
        /// Performs the whole pick under the endpoint lock, one ISSUE command per location.
        /// Dispensed quantities are measured from the device's cumulative DispensingCount rather
        /// than taken from the request.
        /// </summary>
        private bool MassDispenseSimple(IEnumerable<PickItemLocation> pickItemLocations)
        {
            lock (ControlSocketHandler.Instance.RetrieveLock(IPAddress, TCPPortNo))
            {
                // Results and dispense-id mappings from the previous run are discarded, so
                // GetContext reflects only this run.
                _pickTransactions.Clear();
                _dispensePickLocations.Clear();

                // Test mode simulates a two-second dispense and records no transactions or events.
                if (LantarioTB300Settings.Instance.IsTest)
                {
                    System.Threading.Thread.Sleep(2000);
                    Log.Log.Info($"{GetName()}: Adapter is in test mode.");

                    return true;
                }

                // When true, the finally block leaves the main light alone, because the device was
                // never brought to a usable state.
                bool hasCriticalError = false;
                TCPAgent tcp = null;
                try
                {
                    if (TCPConnect(out tcp))
                    {
                        // An interrupting machine state aborts before anything is dispensed.
                        // CheckErrorStates has already set the error token.
                        if (!CheckErrorStates(tcp))
                        {
                            return false;
                        }

                        // Waits up to 3600 seconds for the rolo to be off. The wait also ends
                        // early with true on cancel, so the cancel flag must be checked before its
                        // result.
                        bool waitForIssueState = WaitForPickStatus(tcp, pickItemLocations.First());

                        // A cancel during the initial wait records a null-quantity transaction and
                        // a cancelled event for every location, and reports success.
                        if (_cancelPickManyRequested)
                        {
                            foreach (var pickLocation in pickItemLocations)
                            {                                
                                _pickTransactions.AddTransaction(null, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);

                                ProcessOperationResult(pickLocation, EventType.OpenLocationCancelled);
                            }

                            Log.Log.Info($"{GetName()}: Canceling of massDispense operation for device '{StorageDeviceId}'");
                            return true;
                        }

                        // The rolo never went off in time. The error token is set only when the
                        // last status shows a serial number mismatch.
                        if (!waitForIssueState)
                        {
                            hasCriticalError = true;

                            EnsureErrorTokenIfNoMatchingSerialNumber();
                            return false;
                        }
                        // Gives the device five seconds to report OK. Otherwise the error carries
                        // the raw state code under CODE, unless a serial mismatch token was
                        // already set.
                        if (!WaitForStatusOK(tcp, 5, "mass dispense initialization"))
                        {
                            if (EnsureErrorTokenIfNoMatchingSerialNumber())
                            {
                                return false;
                            }
                            ErrorToken = ResourceTokens.DeviceNotReadyWithCode;
                            ErrorData = new Dictionary<string, string> {{ "CODE", _state.LastStatus.State.ToString()}, {"NAME", string.Empty}};
                            ErrorDescription = $"{GetName()}: incorrect status '{_state.LastStatus}' in storage device '{StorageDeviceId}'";
                            Log.Log.Failure($"{GetName()}: incorrect status ({_state.LastStatus})");

                            hasCriticalError = true;
                            return false;
                        }

                        // Baseline of the device's cumulative dispense counter. Each item's
                        // quantity is the counter's growth since this value, which is advanced
                        // after every counted item.
                        long countOfDispense = _state.LastStatus.DispensingCount;

                        int count = 0;
                        long pickQuantityCount = 0;

                        // The main light is on for the whole loop and is switched off in finally.
                        Outputs.SwitchMainLight(tcp, _commandBuilder, OutputSwitch.On);

                        foreach (var pickLocation in pickItemLocations)
                        {
                            // A cancel in the middle of the loop skips the remaining locations.
                            // Each one gets a null-quantity transaction and a cancelled event,
                            // while already dispensed items keep their results.
                            if (_cancelPickManyRequested)
                            {
                                _pickTransactions.AddTransaction(null, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);

                                ProcessOperationResult(pickLocation, EventType.OpenLocationCancelled);

                                Log.Log.Info($"{GetName()}: Canceling of massDispense operation for item '{pickLocation.ItemId}' and location '{pickLocation.Location}'");
                                continue;
                            }
                            ProcessOperationResult(pickLocation, EventType.OpenPositionRequested);
                            // Retries the ISSUE step while the device reports the position as not
                            // existing. There are four retries with waits of 2^attempt seconds,
                            // that is 2, 4, 8 and 16 seconds, or 30 seconds at most, before the
                            // final response is examined below.
                            var response = Polly.Policy
                                 .HandleResult<TbDataRoot>(r => _commandBuilder.IsError_DispensePositionNotExisting(r))
                                 .WaitAndRetry(
                                    4,
                                     attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt)),
                                     (result, timeSpan, retryCount, context) =>
                                     {
                                         Log.Log.Warning($"{GetName()}: MassDispense operation - ISSUE command failed, retrying. Device response: {result}");
                                     })
                                .Execute(() => {
                                    // Returning null skips the ISSUE when the device is not OK
                                    // within 60 seconds. That null then falls through to the
                                    // checks below as the response.
                                    if (!WaitForStatusOK(tcp, 60, "before ISSUE command"))
                                    {
                                        Log.Log.Failure($"{GetName()}: incorrect status before ISSUE command ({_state.LastStatus})");
                                        return null;
                                    }

                                    // The milliseconds since UTC midnight serve as the dispense
                                    // id. Registering it before sending lets ControlEventReceived
                                    // match the report the device sends later.
                                    int dispenseId = (int)DateTime.UtcNow.TimeOfDay.TotalMilliseconds;

                                    _dispensePickLocations.Add(dispenseId, pickLocation);

                                    // Issueing an item...
                                    return tcp.SendAndWaitResponse(_commandBuilder.CommandISSUE(LocationParser.ParseLocationName(pickLocation.Location), pickLocation.Quantity, dispenseId, pickLocation.ItemId, "SFI", "SELVOVEL"), 1000);
                                 });


                            // Still reported as not existing after all retries: an error event is
                            // fired for this location, no transaction is recorded, and the loop
                            // moves on.
                            if (_commandBuilder.IsError_DispensePositionNotExisting(response))
                            {
                                ProcessOperationResult(pickLocation, EventType.ErrorFinishedOpenLocation);
                                Log.Log.Failure($"{GetName()}: MassDispense operation failure - position does not exist: {pickLocation.Location}, item: '{pickLocation.ItemId}'. Device response: {response}");
                            }
                            else if (CommandBuilder.IsResponseSuccess(response))
                            {
                                count++;
                                // An accepted ISSUE is followed by two waits on the issue step:
                                // first below 100 within 600 seconds, then equal to 100 within 60
                                // seconds. Both use a one-second poll interval.
                                if (!_state.WaitForIssueState(600, "< 100", tcp, step => step < 100, 1000) ||
                                    !_state.WaitForIssueState(60, "== 100", tcp, step => step == 100, 1000))
                                {
                                    Log.Log.Failure($"{GetName()}: Wait mass dispense status less than 100 or equal to 100 timeouted when dispensing item '{pickLocation.ItemId}' from location '{pickLocation.Location}'.");

                                    // On timeout, the counter decides the outcome. No growth is
                                    // treated as a cancelled location, and any growth is booked as
                                    // dispensed.
                                    long quantityDiff = _state.LastStatus.DispensingCount - countOfDispense;
                                    if (quantityDiff == 0)
                                    {
                                        _pickTransactions.AddTransaction(null, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);

                                        ProcessOperationResult(pickLocation, EventType.OpenLocationCancelled);
                                    }
                                    else
                                    {
                                        ProcessDispensedQuantity(quantityDiff);
                                    }
                                }
                                else if (WaitForStatusOK(tcp, 60, "mass dispense", false, true, true))
                                {
                                    // For example, a baseline of 120 and a counter now at 123
                                    // gives 3. A difference of zero is recorded as a finished
                                    // location with quantity 0 rather than as cancelled.
                                    long quantityDiff = _state.LastStatus.DispensingCount - countOfDispense;
                                    if (quantityDiff == 0)
                                    {
                                        ProcessOperationResult(pickLocation, EventType.FinishedOpenLocation, 0);

                                        _pickTransactions.AddTransaction(0, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);
                                        Log.Log.Verbose($"{GetName()}: MassDispense operation - zero dispensed quantity.");
                                    }
                                    else
                                    {
                                        ProcessDispensedQuantity(quantityDiff);
                                    }
                                }
                                else
                                {
                                    // The state is not OK after dispensing, but any positive
                                    // growth is still booked, so items that physically left the
                                    // machine are accounted for.
                                    long quantityDiff = _state.LastStatus.DispensingCount - countOfDispense;

                                    if (quantityDiff > 0)
                                    {
                                        ProcessDispensedQuantity(quantityDiff);
                                    }

                                    Log.Log.Failure($"{GetName()}: MassDispense operation - invalid machine status after dispense: {pickLocation.HardwareAddress} / {pickLocation.Location}. Device state: {_state.LastStatus}");
                                }
                            }
                            else
                            {
                                Log.Log.Failure($"{GetName()}: MassDispense operation failure - machine response is not successful: {pickLocation.HardwareAddress} / {pickLocation.Location}. Device response: {response}");
                            }

                            // This local function captures the current pickLocation and response.
                            // It records a finished event and a transaction with the measured
                            // quantity and logs a mismatch against the requested quantity.
                            void ProcessDispensedQuantity(long currentDispenseCount)
                            {
                                if (currentDispenseCount != pickLocation.Quantity)
                                {
                                    Log.Log.DispenseQuantityMismatch(DeviceId, currentDispenseCount, pickLocation.Quantity);
                                }
                                else
                                {
                                    Log.Log.Info($"{GetName()}: MassDispense operation succeeded for '{pickLocation.HardwareAddress}' (location: {pickLocation.Location}, itemID: {pickLocation.ItemId}, response: {response}).");
                                }

                                ProcessOperationResult(pickLocation, EventType.FinishedOpenLocation, (int)currentDispenseCount);
                                _pickTransactions.AddTransaction((int)currentDispenseCount, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);

                                // Advancing the baseline keeps the next item's difference relative
                                // to this one. For example, 120 becomes 123, so the next item's
                                // count starts from 123. pickQuantityCount keeps the total for the
                                // rolo decision below.
                                countOfDispense += currentDispenseCount;
                                pickQuantityCount += currentDispenseCount;
                            }
                        }

                        // If no ISSUE command was accepted, nothing was dispensed, so the photo
                        // and the rolo are skipped and the run counts as handled.
                        if (count == 0)
                        {
                            return true;
                        }

                        // A pick photo is taken before the rolo opens.
                        Outputs.MakePickPhoto(tcp, _commandBuilder);

                        // With the device OK again, the rolo is opened to release the items. A
                        // rolo failure fails the whole run only when no transaction was recorded.
                        if (WaitForStatusOK(tcp, 60, "mass dispense for rolo"))
                        {
                            if (!OpenRoloAfterDispense(tcp))
                            {
                                if(_pickTransactions.IsEmpty) //opening rolo is not required operation.
                                {
                                    return false;
                                }
                            }

                            ProcessOperationResult(null, EventType.MassDispenseFinished);

                            return true;
                        }

                        // If Issue returns false, Rolo is still opened, even though the item wasn't found. Close rolo.
                        // If Issue returns true, we need to close the Rolo to prepare for the next Issue.
                        if (pickQuantityCount > 0)
                        {
                            if (!OpenRoloAfterDispense(tcp))
                            {
                                if (_pickTransactions.IsEmpty) //opening rolo is not required operation.
                                {
                                    return false;
                                }
                            }

                            ProcessOperationResult(null, EventType.MassDispenseFinished);

                            return true;
                        }
                        return false; 
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    // An exception still counts as success when at least one location was already
                    // recorded, so partial results reach the caller through GetContext.
                    ErrorToken = "OpenLocationFailed";
                    ErrorDescription = $"Error on {GetName()} when picking from location '{pickItemLocations.First().LocationId}': {ex.Message}";
                    Log.Log.Failure($"{GetName()}: MassDispense operation error:{Environment.NewLine}{ex}");

                    if (!_pickTransactions.IsEmpty)
                    {
                        return true;
                    }

                    return false;
                }
                finally
                {
                    try
                    {
                        // Switching the light off is best effort. A failure there is only logged,
                        // so it cannot replace the method's result or skip disposing the
                        // connection.
                        if (!hasCriticalError && tcp != null)
                        {
                            Outputs.SwitchMainLight(tcp, _commandBuilder, OutputSwitch.Off);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Log.Failure($"{GetName()}: error switching light: {e.Message}");
                    }
                    tcp?.Dispose();
                }
            }
        }

        /// <summary>
        /// Sends the rolo output command and then waits until the state shows the rolo on.
        /// WaitForRoloIsOpened sets the error token if it does not.
        /// </summary>
        private bool OpenRoloAfterDispense(TCPAgent tcp)
        {
            if (Outputs.OpenRolo(tcp, _commandBuilder))
            {
                if (!WaitForRoloIsOpened(tcp, CancellationToken.None))
                {
                    return false;
                }

                Log.Log.Info($"{GetName()}: Rolo opened");
                return true;
            }
            return false;
        }

        private bool WaitForPickStatus(TCPAgent tcp, PickItemLocation itemLocation)
        {
            // Polls once a second for up to 3600 seconds until the rolo is no longer on. A pick
            // cancel ends the wait immediately with a satisfied predicate.
            return _state.WaitForStatus(3600, tcp, ctx =>
            {
                if (_cancelPickManyRequested)
                {
                    return true;
                }
                // RoloOn is nullable, so null and false both count as not blocking.
                bool isRoloOn = ctx.LastStatus.RoloOn == true;
                if (isRoloOn)
                {
                    Log.Log.Info($"{GetName()} State: {ctx.LastStatus} (pick blocking state)");
                    // Custom events go out only on the first attempt, so the user sees one prompt
                    // rather than one per poll. An open door takes priority. Otherwise the nested
                    // RoloOn checks repeat the enclosing condition, so the waiting message is
                    // sent.
                    if (ctx.Attempt == 0)
                    {
                        if (ctx.LastStatus.IsDoorOpened)
                        {
                            SendCustomEvent(itemLocation, new[] { ResourceTokens.DeviceDoorOpened, ResourceTokens.CloseDoorToContinue }, null);
                        }
                        else if (ctx.LastStatus.RoloOn.HasValue)
                        {
                            if (ctx.LastStatus.RoloOn.Value)
                            {
                                SendCustomEvent(itemLocation, new[] { ResourceTokens.WaitingDeviceToBeReady }, null);
                            }
                        }
                    }
                }
                return !isRoloOn;
            }, 1000, true);
        }

        private bool OpenDoorsInternal()
        {
            // This is the door wait in seconds for the real device. The test-mode loop only counts
            // it down from 120 to 99 and then returns, so it never reaches the real wait.
            int timeout = 120;

            lock (ControlSocketHandler.Instance.RetrieveLock(IPAddress, TCPPortNo))
            {
                // A new source is created for each run inside the lock, so CancelOpenDoor targets
                // the run currently holding the lock.
                _cancelOpenDoor = new CancellationTokenSource();

                if (LantarioTB300Settings.Instance.IsTest)
                {
                    // The loop runs 20 times, with the check passing for values 120 down to 101.
                    // With 500 ms sleeps, that simulates about 10 seconds while still honoring
                    // cancellation.
                    while (timeout-- > 100) //Hack - wait of 20 sec does not work w/o improvement.
                    {
                        if (_cancelOpenDoor.IsCancellationRequested)
                        {
                            return true;
                        }
                        System.Threading.Thread.Sleep(500);
                    }
                    Log.Log.Info($"{GetName()}: Adapter is in test mode.");
                    Log.Log.Info($"{GetName()}: OpenDoors operation succeeded.");
                    ProcessOperationResult(null, EventType.DoorOpened);
                    return true;
                }
                TCPAgent tcp = null;
                try
                {
                    if (TCPConnect(out tcp))
                    {
                        _state.UpdateState(tcp);

                        // A door that is already open is reported at once without sending any
                        // command.
                        if (_state.LastStatus.IsDoorOpened)
                        {
                            ProcessOperationResult(null, EventType.DoorOpened);
                            return true;
                        }

                        if (!CheckErrorStates(tcp))
                        {
                            return false;
                        }

                        // A status that is not OK stops the operation only when it comes with a
                        // serial number mismatch. Otherwise the door command is still attempted.
                        if (!WaitForStatusOK(tcp, 60, "OpenDoors initialization", false, true, true, _cancelOpenDoor.Token) &&
                            EnsureErrorTokenIfNoMatchingSerialNumber())
                        {
                            return false;
                        }

                        if (_cancelOpenDoor.IsCancellationRequested)
                        {
                            return true;
                        }

                        // The command result is only logged. Success is decided afterwards by the
                        // polled DoorOpened state.
                        var response = tcp.Send(_commandBuilder.CommandOUTPUT(1, 1, 0));
                        if (CommandBuilder.IsResponseSuccess(response))
                        {
                            Log.Log.Info($"{GetName()}: OpenDoors operation succeeded (response: {response}).");
                        }
                        else
                        {
                            Log.Log.Info($"{GetName()}: OpenDoors operation failure - machine response is not successful: {response}");
                        }

                        
                        // Polls every 500 ms for up to 120 seconds until the door reports open,
                        // ending early on cancel. The return value is unused because the state is
                        // re-checked right after.
                        _state.WaitForStatus(timeout, tcp, ctx =>
                        {
                            if (_cancelOpenDoor.IsCancellationRequested)
                            {
                                return true;
                            }
                            return ctx.LastStatus.DoorOpened == true;
                        }, 500, true, _cancelOpenDoor.Token);

                        if (_cancelOpenDoor.IsCancellationRequested)
                        {
                            return true;
                        }

                        if (_state.LastStatus.IsDoorOpened)
                        {
                            ProcessOperationResult(null, EventType.DoorOpened);
                            return true;
                        }
                    }

                    // Reached both when the door never opened and when TCPConnect failed.
                    ErrorToken = "CannotOpenDoor";
                    ErrorDescription = $"Cannot open door on {GetName()} machine (state: {_state?.LastStatus})";
                    return false;

                }
                catch (Exception e)
                {
                    var msg = $"{GetName()}: OpenDoors operation error: {ExceptionHelper.ExeptionToString(e)}";
                    Log.Log.Failure(msg);
                    ErrorToken = "CannotOpenDoor";
                    ErrorDescription = msg;
                    return false;

                }
                finally
                {
                    tcp?.Dispose();
                }
            }
        }

        private bool OpenRoloInternal()
        {
            // The previous rolo run is cancelled before waiting for the lock. An earlier call
            // still waiting or running therefore returns true promptly, and this call acquires the
            // lock next.
            _cancelOpenRolo?.Cancel();
            _cancelOpenRolo = new CancellationTokenSource();
            var cancelToken = _cancelOpenRolo.Token;

            lock (ControlSocketHandler.Instance.RetrieveLock(IPAddress, TCPPortNo))
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return true;
                }

                // Test mode waits about 5 seconds (10 iterations of 500 ms), cancellably. It then
                // fires the start event, holds 8 seconds and fires the finish event.
                if (LantarioTB300Settings.Instance.IsTest)
                {
                    Log.Log.Info($"{GetName()}: Adapter is in test mode.");
                    int timeout = 20;
                    while (timeout-- > 10) //Hack - wait of 20 sec does not work w/o improvement.
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            return true;
                        }
                        System.Threading.Thread.Sleep(500);
                    }
                    Log.Log.Info($"{GetName()}: OpenRolo operation succeeded.");
                    ProcessOperationResult(null, EventType.OpenRoloStarted);
                    System.Threading.Thread.Sleep(8000); //Opened Rolo for 8 seconds
                    Log.Log.Info($"{GetName()}: CloseRolo operation succeeded.");
                    ProcessOperationResult(null, EventType.OpenRoloFinished);

                    return true;
                }
                TCPAgent tcp = null;
                try
                {
                    if (TCPConnect(out tcp))
                    {
                        _state.UpdateState(tcp);

                        // The rolo is driven only when it is not already on and the door is
                        // closed. Otherwise the code goes straight to reporting the start and
                        // waiting for the rolo to go off.
                        if (!_state.LastStatus.RoloOn.HasValue || !_state.LastStatus.RoloOn.Value)
                        {
                            if (!_state.LastStatus.IsDoorOpened)
                            {
                                if (!WaitForStatusOK(tcp, 60, "OpenRolo initialization", false, true, true, cancelToken) &&
                                    EnsureErrorTokenIfNoMatchingSerialNumber())
                                {
                                    return false;
                                }

                                if (cancelToken.IsCancellationRequested)
                                {
                                    return true;
                                }

                                // If the device rejects this output command, the method returns
                                // true without firing any event.
                                var response = tcp.Send(_commandBuilder.CommandOUTPUT(1, 3, 7));
                                if (CommandBuilder.IsResponseSuccess(response))
                                {
                                    if (!WaitForRoloIsOpened(tcp, cancelToken))
                                    {
                                        return false;
                                    }

                                    if (cancelToken.IsCancellationRequested)
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    return true;
                                }
                            }
                        }

                        // The start event fires even when the rolo was already on before this
                        // call.
                        ProcessOperationResult(null, EventType.OpenRoloStarted);

                        // Waits up to 20 seconds, polling every 500 ms, for RoloOn to be
                        // explicitly false. OpenRoloFinished is fired afterwards whether or not
                        // that happened, unless the run was cancelled.
                        _state.WaitForStatus(20, tcp, ctx =>
                        {
                            if (cancelToken.IsCancellationRequested)
                            {
                                return true;
                            }
                            return ctx.LastStatus.RoloOn.HasValue && !ctx.LastStatus.RoloOn.Value;
                        }, 500, true, cancelToken);

                        if (cancelToken.IsCancellationRequested)
                        {
                            return true;
                        }

                        ProcessOperationResult(null, EventType.OpenRoloFinished);
                    }
                }
                catch (Exception e)
                {
                    Log.Log.Failure($"{GetName()}: OpenRolo operation error: {ExceptionHelper.ExeptionToString(e)}");
                    return false;
                }
                finally
                {
                    tcp?.Dispose();
                }
            } //locked with ControlSocketHandler
            return true;
        }

        private bool WaitForRoloIsOpened(TCPAgent tcp, CancellationToken token)
        {
            // Polls every 500 ms for up to 20 seconds. Cancellation counts as success so that a
            // superseded run does not report an error.
            _state.WaitForStatus(20, tcp, ctx =>
            {
                if (token.IsCancellationRequested)
                {
                    return true;
                }
                return _state.LastStatus.RoloOn.HasValue && _state.LastStatus.RoloOn.Value;
            }, 500, true, token);

            if (token.IsCancellationRequested)
            {
                return true;
            }

            // A null or false RoloOn after the wait means the rolo did not open, which sets
            // RoloOpenError.
            if (!_state.LastStatus.RoloOn.HasValue || !_state.LastStatus.RoloOn.Value)
            {
                ErrorToken = "RoloOpenError";
                ErrorDescription = $"Cannot open rolo (machine state: '{_state.LastStatus}";
                Log.Log.Failure($"{GetName()}: Incorrect status when opening rolo (state: {_state.LastStatus})");
                return false;
            }
            return true;
        }

        private bool LocationLightOn(string location)
        {
            // Cancelling the previous token before taking the lock ends an earlier call's
            // five-second light delay, so that call releases the lock and this one can proceed.
            _cancelLocationLight?.Cancel();
            _cancelLocationLight = new CancellationTokenSource();
            var cancelToken = _cancelLocationLight.Token;

            lock (ControlSocketHandler.Instance.RetrieveLock(IPAddress, TCPPortNo))
            {
                if (LantarioTB300Settings.Instance.IsTest)
                {
                    Log.Log.Info($"{GetName()}: Adapter is in test mode.");
                    Log.Log.Info($"{GetName()}: Location lightOn operation succeeded for (location: {location}).");

                    return true;
                }
                TCPAgent tcp = null;
                try
                {
                    if (TCPConnect(out tcp))
                    {
                        if (!WaitForStatusOK(tcp, 60, "LocationLightOn initialization", false, true, true, cancelToken) &&
                             EnsureErrorTokenIfNoMatchingSerialNumber())
                        {
                            return false;
                        }

                        if (cancelToken.IsCancellationRequested)
                        {
                            return true;
                        }
                        // Showing shelf position
                        var response = tcp.Send(_commandBuilder.CommandFIND(LocationParser.ParseLocationName(location), 1));
                        // After FIND is accepted, the state must first leave the values labelled
                        // OK and Sleep (1000 and 5555), showing the machine moved, and then return
                        // to OK. Each phase has up to 30 seconds.
                        if (CommandBuilder.IsResponseSuccess(response))
                        {
                            //check current state changing after find
                            if (!(_state.WaitForSpecificStatus(30, "!= OK && != Sleep", tcp, status => status != 1000 && status != 5555, true, cancelToken) &&
                                _state.WaitForSpecificStatus(30, "== OK", tcp, status => status == 1000, true, cancelToken)))
                            {
                                if (cancelToken.IsCancellationRequested)
                                {
                                    return true;
                                }
                                ErrorToken = "ShowLocationFailed";
                                ErrorDescription = GetName() + " error on show location '" + location + "'. Unexpected device behavior.";
                                Log.Log.Failure($"{GetName()}: Location lightOn operation failure - machine response is not successful: {location}. Unexpected device behavior.");
                                return false;
                            }

                            if (cancelToken.IsCancellationRequested)
                            {
                                return true;
                            }

                            // The position light stays on for five seconds. A cancel from a newer
                            // call ends the delay through OperationCanceledException, skips the
                            // switch-off and still returns true.
                            Outputs.SwitchPositionLight(tcp, _commandBuilder, OutputSwitch.On);

                            Log.Log.Info($"{GetName()}: Location lightOn operation succeeded for (location: {location}, response: {response}).");
                            try
                            {
                                Task.Delay(5000, cancelToken).Wait(cancelToken);
                                Outputs.SwitchPositionLight(tcp, _commandBuilder, OutputSwitch.Off);
                            }
                            catch (OperationCanceledException) { }


                            return true;
                        }
                        else
                        {
                            // A rejected FIND is classified: a position unknown to the device is a
                            // configuration error, and any other rejection is a show-location
                            // failure.
                            if (_commandBuilder.IsError_FindPositionNotExisting(response))
                            {
                                ErrorToken = "IncorrectMachineConfiguration";
                                ErrorDescription = $"{GetName()} location '{location}' does not exist. Device response: '{response}'";
                                Log.Log.Failure($"{GetName()}: Location lightOn operation failure - position does not exist: {location}. Device response: {response}");
                            }
                            else
                            {
                                ErrorToken = "ShowLocationFailed";
                                ErrorDescription = $"{GetName()} error on show location '{location}'. Device response: '{response}'";
                                Log.Log.Failure($"{GetName()}: Location lightOn operation failure - machine response is not successful: {location}. Device response: {response}");
                            }
                        }
                    }
                    return false;
                }
                catch (Exception e)
                {
                    Log.Log.Failure($"{GetName()}: Location lightOn operation error: {ExceptionHelper.ExeptionToString(e)}");
                    return false;
                }
                finally
                {
                    tcp?.Dispose();
                }
            } //locked with ControlSocketHandler
        }

        private bool WakeUpDevice(InitializeSettings settings)
        {
            // Parses the request's settings independently and proceeds only if they match what the
            // adapter was initialized with and the state helper exists.
            if (!ValidateSocketProperties(settings, out string ipAddress, out int port, out long serialNumber, out string validationMessage))
            {
                return false;
            }
            //Ensure adapter initialized for configured device with volatile settings from WebVMControl incoming request.
            if (_state == null || IPAddress != ipAddress || TCPPortNo != port || SerialNumber != serialNumber)
            {
                Log.Log.Info($"{nameof(LantarioTB300Adapter)}: Adapter is not initialized. Skipping wake up.");
                return false;
            }

            // The device is woken only when it reports sleep, by sending HOME and then waiting up
            // to 10 seconds for OK. A failed hide command is logged but does not stop the wake-up.
            lock (ControlSocketHandler.Instance.RetrieveLock(IPAddress, TCPPortNo))
            {
                if (LantarioTB300Settings.Instance.IsTest)
                {
                    Log.Log.Info($"{GetName()}: Adapter is in test mode.");
                    Log.Log.Info($"{GetName()}: Wake up device function succeeded.");

                    return true;
                }
                TCPAgent tcp = null;
                try
                {
                    if (TCPConnect(out tcp))
                    {
                        _state.UpdateState(tcp);
                        //Stop control application
                        var response = tcp.Send(_commandBuilder.CommandSHOW(0));
                        if (!CommandBuilder.IsResponseSuccess(response))
                        {
                            Log.Log.Failure($"{GetName()}: Error while hiding TB_control application. Device response: {response}");
                        }
                        // With more than one cabinet on the control socket, wake-up is skipped and
                        // reported as success.
                        if (ControlSocketHandler.Instance.State.CabinetsCount > 1)
                        {
                            Log.Log.Info($"{GetName()}: Wake up device function not available in multiple cabinets environment.");

                            return true;
                        }
                        // state 5555 means that cabinet is in sleep mode
                        if (_state.LastStatus.State == LANTARIO_SN_State.Sleep)
                        {
                            // force common status message before execute command
                            response = tcp.Send(_commandBuilder.CommandHOME());

                            if (!CommandBuilder.IsResponseSuccess(response))
                            {
                                Log.Log.Failure($"{GetName()}: Error while waking up device. Device response: {response}");
                                return false;
                            }
                            if (!_state.WaitForStatusOK(10, "cabinet wake up", tcp, null, false, true))
                            {
                                Log.Log.Failure($"{GetName()}: Error while waiting for OK status during waking up device.");
                                return false;
                            }

                            Log.Log.Info($"{GetName()}: Wake up device function succeeded.");
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    Log.Log.Failure($"{GetName()}: Wake up device function error: {ExceptionHelper.ExeptionToString(e)}");
                    return false;
                }
                finally
                {
                    tcp?.Dispose();
                }
            } //locked with ControlSocketHandler
        }

        private bool RescanGroup()
        {
            // Runs a group rescan: wait for OK with wake-up, send ACDFINDGROUP, wait for state
            // 9999 within 60 seconds and then 1000 within 180 seconds, and finally write a layout
            // file that includes empty shelves.
            lock (ControlSocketHandler.Instance.RetrieveLock(IPAddress, TCPPortNo))
            {
                TCPAgent tcp = null;
                try
                {
                    if (LantarioTB300Settings.Instance.IsTest)
                    {
                        // Test mode reports a fixed relative file name without touching the
                        // device.
                        string locationFilePath = "test-ssbox.csv";
                        Log.Log.Info($"{GetName()}: Adapter is in test mode.");
                        Log.Log.Info($"{GetName()}: RescanGroups operation succeeded, response: {locationFilePath}.");
                        SendRescanConfigurationFinishedEvent(locationFilePath);
                        return true;
                    }

                    if (TCPConnect(out tcp))
                    {
                        // Passing true lets the wait send HOME to a sleeping cabinet.
                        if (!WaitForStatusOK(tcp, 30, "INIT", true))
                        {
                            Log.Log.Failure($"{GetName()}: invalid initial status '{_state.LastStatus}'.");
                            EnsureErrorTokenIfNoMatchingSerialNumber();
                            return false;
                        }

                        // The rescan events are fired only after the device has gone through both
                        // expected states.
                        var response = tcp.Send(_commandBuilder.CommandACDFINDGROUP());
                        if (!CommandBuilder.IsResponseSuccess(response))
                        {
                            Log.Log.Failure($"{GetName()}: error processing ACDFINDGROUP '{response}'.");
                            return false;
                        }


                        if (!_state.WaitForSpecificStatus(9999, 60, "ACDFINDGROUP", tcp, true))
                        {
                            Log.Log.Failure($"{GetName()}: invalid status (9999 - expected status) '{_state.LastStatus}'.");
                            return false;
                        }

                        if (!_state.WaitForSpecificStatus(1000, 180, "HOME", tcp, true))
                        {
                            Log.Log.Failure($"{GetName()}: invalid status (1000 - expected status) '{_state.LastStatus}'.");
                            return false;
                        }

                        Log.Log.Info($"{GetName()}: RescanGroups operation succeeded.");

                        LayoutHelper storage = new LayoutHelper(tcp, _commandBuilder);
                        string locationFilePath = CreateSettingsFile(storage, true);

                        SendRescanConfigurationFinishedEvent(locationFilePath);
                        return true;
                    }
                    return false;
                }
                catch (Exception e)
                {
                    Log.Log.Failure($"{GetName()}: RescanConfiguration operation error: {ExceptionHelper.ExeptionToString(e)}");
                    return false;
                }
                finally
                {
                    tcp?.Dispose();
                }
            } //locked with ControlSocketHandler
        }

        private bool RescanConfiguration(PickItemLocation location)
        {
            // An empty location string means the whole group is rescanned instead of individual
            // shelves.
            if (string.IsNullOrEmpty(location.Location))
            {
                return RescanGroup();
            }

            // Splits on ';' or ',' and drops empty parts, so "3;5,,7" yields 3, 5 and 7. Select is
            // deferred, so int.Parse runs when the sequence is enumerated inside the try, and a
            // non-numeric part ends in the catch.
            IEnumerable<int> locations = location.Location.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);

            lock (ControlSocketHandler.Instance.RetrieveLock(IPAddress, TCPPortNo))
            {
                TCPAgent tcp = null;
                try
                {
                    if (LantarioTB300Settings.Instance.IsTest)
                    {
                        string locationFilePath = "test-ssbox.csv";
                        Log.Log.Info($"{GetName()}: Adapter is in test mode.");
                        Log.Log.Info($"{GetName()}: RescanConfiguration operation succeeded for location: {string.Join(",", locations)}, response: {locationFilePath}.");

                        SendRescanConfigurationFinishedEvent(locationFilePath);
                        return true;
                    }

                    if (TCPConnect(out tcp))
                    {
                        if (!CheckErrorStates(tcp))
                        {
                            return false;
                        }

                        if (!WaitForStatusOK(tcp, 30, "INIT", true))
                        {
                            Log.Log.Failure($"{GetName()}: invalid initial status '{_state.LastStatus}'.");
                            EnsureErrorTokenIfNoMatchingSerialNumber();
                            return false;
                        }

                        LayoutHelper storage = new LayoutHelper(tcp, _commandBuilder);

                        // If shelves are not installed, skip and do a partial update of the given locations
                        var shelves = storage.UpdateForAvailableShelves(locations, SerialNumber);

                        // Only shelves that UpdateForAvailableShelves returns are physically
                        // rescanned. For the rest, only the settings file is updated.
                        if (shelves != null && shelves.Count() > 0)
                        {
                            foreach (var shelf in shelves)
                            {
                                Log.Log.Info($"{GetName()}: ACDFINDPOSITION for shelf {shelf}");
                                // start re-scan
                                var response = tcp.Send(_commandBuilder.CommandACDFINDPOSITION(shelf));
                                if (!CommandBuilder.IsResponseSuccess(response))
                                {
                                    Log.Log.Failure($"{GetName()}: error processing ACDFINDPOSITION '{response}'.");
                                    return false;
                                }

                                // Each shelf must enter state 9999 within 60 seconds and then
                                // return to OK within 3600 seconds before the next shelf is
                                // started.
                                if (!_state.WaitForSpecificStatus(9999, 60, "ACDFINDPOSITION", tcp, true))
                                {
                                    Log.Log.Failure($"{GetName()}: invalid status (9999 - expected status) '{_state.LastStatus}'.");
                                    return false;
                                }

                                if (!WaitForStatusOK(tcp, 3600, "ACDFINDPOSITION", true))
                                {
                                    Log.Log.Failure($"{GetName()}: invalid status (OK - processing ACDFINDPOSITION) '{_state.LastStatus}'.");
                                    return false;
                                }
                            }
                        }

                        Log.Log.Info($"{GetName()}: RescanConfiguration operation succeeded for location: {string.Join(",", locations)}.");

                        // Passing false leaves empty shelves out, unlike the group rescan.
                        string locationFilePath = CreateSettingsFile(storage, false);
                        SendRescanConfigurationFinishedEvent(locationFilePath);
                        return true;
                    }
                    return false;
                }
                catch (Exception e)
                {
                    Log.Log.Failure($"{GetName()}: RescanConfiguration operation error: {ExceptionHelper.ExeptionToString(e)}");
                    return false;
                }
                finally
                {
                    tcp?.Dispose();
                }
            } //locked with ControlSocketHandler
        }
        /// <summary>
        /// Writes the shelf names, joined by ';', to a new temporary file and returns its path. It
        /// returns null when the connection fails or on errors, except LantarioLayoutException,
        /// which the filter lets propagate to the caller.
        /// </summary>
        public string GetLayoutConfiguration()
        {
            lock (ControlSocketHandler.Instance.RetrieveLock(IPAddress, TCPPortNo))
            {
                TCPAgent tcp = null;
                try
                {
                    if (LantarioTB300Settings.Instance.IsTest)
                    {
                        string path = Path.GetTempFileName();
                        Log.Log.Info($"{GetName()}: Adapter is in test mode.");
                        string locationFilePath = "test-ssbox.csv";
                        // Test mode reads the sample CSV, skips its header line, takes the first
                        // two characters of the third ';' field of each row, and writes the
                        // distinct values joined by ';'.
                        string devices = string.Join(";", File.ReadAllLines(locationFilePath).Skip(1).Select(x => x.Split(';')[2].Substring(0, 2)).Distinct().ToArray());
                        using (StreamWriter file = new StreamWriter(path, false))
                        {
                            file.Write(devices);
                        }
                        return path;
                    }

                    if (TCPConnect(out tcp))
                    {
                        LayoutHelper storage = new LayoutHelper(tcp, _commandBuilder);
                        List<Shelf> shelves = storage.GetShelfList(SerialNumber);
                        string path = Path.GetTempFileName();
                        using (StreamWriter file = new StreamWriter(path, false))
                        {
                            file.Write(string.Join(";", shelves.Select(x => x.Name)));
                        }
                        return path;
                    }
                    return null;
                }
                catch (Exception e) when (!(e is LantarioLayoutException))
                {
                    Log.Log.Failure($"{GetName()}: GetLayoutConfiguration operation error: {ExceptionHelper.ExeptionToString(e)}");
                    return null;
                }
                finally
                {
                    tcp?.Dispose();
                }
            } //locked with ControlSocketHandler
        }

        /// <summary>
        /// Sets UnexpectedMachineState whenever the state helper reports an interrupting state.
        /// Callers only have to return false.
        /// </summary>
        private bool CheckErrorStates(TCPAgent tcp)
        {
            if (!_state.CheckInterruptionStates(tcp, _commandBuilder))
            {
                ErrorToken = "UnexpectedMachineState";
                ErrorDescription = $"{GetName()}: vending machine in unexpected state '{_state.LastStatus}'";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a settings file with current locations
        /// </summary>
        /// <param name="storage"></param>
        /// <returns></returns>
        private string CreateSettingsFile(LayoutHelper storage, bool addEmptyShelves)
        {
            // The file is overwritten on each call. The first line is a version marker and each
            // following line describes one location.
            string locationFilePath = storage.GetSettingsFilePath();
            List<Location> locations = storage.GetLocations(SerialNumber, addEmptyShelves);
            using (StreamWriter file = new StreamWriter(locationFilePath, false))
            {
                file.WriteLine("1"); //VERSION
                foreach (Location location in locations)
                {
                    // Formatted with the invariant culture so decimals always use '.'. For
                    // example, Name 3 and AxisX 12.5 produce "03" and "   12.50", with every
                    // numeric column right-aligned to width 8.
                    file.WriteLine(FormattableString.Invariant($"1;1;{location.Name:00};{location.AxisX,8:0.00};{location.AxisY,8:0.00};2;{location.PositionWidth,8:0.00};{location.PositionDepth,8:0.00};{location.PositionCode}"));
                }
            }
            return locationFilePath;
        }

        private void SendRescanConfigurationFinishedEvent(string locationConfigurationPath)
        {
            FireEvent(EventType.RescanConfigurationFinished, new EventParams { Location = locationConfigurationPath });
        }


        #region — Help methods and functions —


        /// <summary>
        /// Wraps the state helper's OK wait. With wakeUpDevice set, sleep is not accepted as OK,
        /// and a sleeping cabinet is sent HOME on the first attempt.
        /// </summary>
        private bool WaitForStatusOK(
            TCPAgent tcp, int timeout, string forOperation,
            bool wakeUpDevice = false, bool allowSleepState = true, bool ignoreCmdErr = true, CancellationToken token = default(CancellationToken))
        {
            if (wakeUpDevice)
            {
                return _state.WaitForStatusOK(timeout, forOperation, tcp, ctx =>
                {
                    // if cabinet in sleep mode raise it up
                    if (ctx.Attempt == 0 && ctx.LastStatus.State == LANTARIO_SN_State.Sleep)
                    {
                        // Sending HOME adds 30 seconds to the deadline and pauses five seconds, so
                        // the wake-up time does not use up the caller's timeout.
                        tcp.Send(_commandBuilder.CommandHOME());
                        ctx.Timeout = ctx.Timeout.AddSeconds(30);
                        System.Threading.Thread.Sleep(5000);
                    }
                }, false, ignoreCmdErr, token);
            }
            // Without wake-up, the caller decides whether a sleep state counts as acceptable.
            return _state.WaitForStatusOK(timeout, forOperation, tcp, null, allowSleepState, ignoreCmdErr, token);
        }

        /// <summary>
        /// Sends 'GetState' request to the Lantario machine and returns response result.
        /// </summary>
        /// <returns></returns>
        internal TbDataRoot GetCurrentState()
        {
            // Opens its own connection without taking the endpoint lock that the operations use.
            // It returns null when the connection fails.
            TbDataRoot response = null;
            TCPAgent tcp = null;
            try
            {
                if (TCPConnect(out tcp))
                {
                    response = tcp.Send(_commandBuilder.CommandSTATE());
                }
            }
            finally
            {
                tcp?.Dispose();
            }
            return response;
        }

        private bool EnsureErrorTokenIfNoMatchingSerialNumber()
        {
            // The flag comes from the last status. When it is set, the error names the configured
            // serial number and lists the received serial numbers comma-separated, with a missing
            // value shown as 0.
            if (_state.LastStatus.NoMatchingSerialNo)
            {
                const string separator = ",";
                string receivedSerialNumber = string.Join(separator, _state.LastStatus.DataRoot?.Get<StateResponseContent>().Select(x => x.SerialNo.Value.GetValueOrDefault())),
                    message = $"State received did not contain serial number configured on storage device. Configured: {SerialNumber}, Received: {receivedSerialNumber}";

                ErrorToken = "LantarioSNNoCommunication";
                ErrorDescription = message;

                Log.Log.Failure($"{GetName()}: {message}");
            }
            return _state.LastStatus.NoMatchingSerialNo;
        }

        #endregion

        /// <summary>
        /// A null itemLocation is used for machine-wide events such as DoorOpened and
        /// MassDispenseFinished. These events carry quantity 0 and no location data.
        /// </summary>
        private void ProcessOperationResult(PickItemLocation itemLocation, EventType eventType, int? realQuantity = null)
        {
            FireEvent(eventType, GetEventParams(itemLocation, realQuantity));
        }

        private void SendCustomEvent(PickItemLocation itemLocation, string[] token, Tuple<string, string>[] data)
        {
            FireCustomEvent(GetEventParams(itemLocation), token, CustomVendingMessageType.Error, CustomVendingMessageSeverity.Error, data);
        }
        /// <summary>
        /// Both Location and LocationId receive the location id, while HardwareAddress receives the
        /// device location name.
        /// </summary>
        private EventParams GetEventParams(PickItemLocation itemLocation, int? realQuantity = null)
        {
            return new EventParams
            {
                Location = itemLocation?.LocationId,
                LocationId = itemLocation?.LocationId,
                ItemId = itemLocation?.ItemId,
                LocationRule = itemLocation?.LocationRule,
                HardwareAddress = itemLocation?.Location,
                Quantity = itemLocation == null ? 0 : itemLocation.Quantity,
                RealQuantity = realQuantity
            };
        }

        /// <summary>
        /// Runs on the control socket's callback. Status updates go to the state helper that
        /// running waits poll. Reader and dispense messages are handled only for this adapter's
        /// serial number, and everything else is logged.
        /// </summary>
        private void ControlEventReceived(object sender, ControlEventArgs e)
        {
            Log.Log.Info($"{GetName()}: TB Control event received at {DateTimeOffset.UtcNow:HH:mm:ss.fffZ}");
            if (e.Data is StateResponseContent stateResponseContent)
            {
                //Process status change as usual
                _state.HandleEventReceived(stateResponseContent);
            }
            else if (e.Data is ReaderResponseContent rrc)
            {
                // Only the first four characters of the reader value are logged. The event fires
                // on the thread pool so the socket callback returns at once.
                if (rrc.SerialNo.Value == SerialNumber)
                {
                    //Logging
                    Log.Log.Info($"{GetName()}: external accessories event with data '{rrc.Reader.Value.Substring(0, rrc.Reader.Value.Length < 4 ? rrc.Reader.Value.Length : 4)}...'");

                    //Firing and forget to unblock socket communication and react to status change immediately
                    Task.Run(() => FireEvent(rrc.GetReaderEvent(), new EventParams { Location = rrc.Reader.Value, HardwareAddress = rrc.Reader.Value }));
                    return;
                }
                else
                {
                    Log.Log.Info($"{GetName()}: external accessories event received for serial number '{rrc.SerialNo.Value}'. It is event for extension cabinet or cabinet serial number is misconfigured.");
                    return;
                }
            }
            else if (e.Data is DispenseResponseContent drc)
            {
                if (drc.SerialNo.Value == SerialNumber)
                {
                    // Dispense ids come from the ISSUE commands of the current mass dispense. A
                    // report with an unknown id is logged raw.
                    if (_dispensePickLocations.TryGetValue(drc.DispenseId, out PickItemLocation pickLocation))
                    {
                        Log.Log.Info($"{GetName()}: Dispense report. Location: {pickLocation.Location}, Item: {pickLocation.ItemId}, Requested qty: {pickLocation.Quantity}, Dispensed qty: {drc.Done}");
                    }
                    else
                    {
                        Log.Log.Info($"{GetName()}: Dispense report. Response: {drc.Root}");
                    }

                    return;
                }
                else
                {
                    Log.Log.Info($"{GetName()}: Dispense report received for serial number '{drc.SerialNo.Value}'. It is report for extension cabinet or cabinet serial number is misconfigured.");
                    return;
                }
            }
            else if (e.Data != null)
            {
                // Any other payload is logged with its type, and with its answer id when the
                // content casts to an answer.
                Log.Log.Info($"{GetName()}: Incomming device notification ignored. Type: {e.Data.Root.Type.Value}, Id: {e.Data.Cast<AnswerResponseContent>()?.Id.ToString() ?? "-"}");
                return;
            }
        }

        /// <summary>
        /// Unregisters the control callback so no further socket messages reach a disposed adapter.
        /// </summary>
        public override void Dispose()
        {
            _state?.Dispose();
            ControlSocketHandler.Instance.Unregister(_controlSocketRegistration);
        }

        /// <summary>
        /// Each call creates a fresh agent that the caller owns and must dispose. A blank IP
        /// address, meaning initialization has not happened, yields false and a null agent.
        /// </summary>
        private bool TCPConnect(out TCPAgent tcp)
        {
            if (string.IsNullOrWhiteSpace(IPAddress))
            {
                Log.Log.Failure($"{GetName()}: IP address is not set. Check initialization flow.");
                tcp = null;
                return false;
            }
            tcp = new TCPAgent(_protocolCompiler);
            return tcp.Connect(IPAddress, TCPPortNo);
        }

        /// <summary>
        /// The serial number and description are included so log lines from several cabinets can be
        /// told apart.
        /// </summary>
        protected override string GetName()
        {
            return $"{"LantarioTB300Adapter"} ({SerialNumber}) [{Description()}]";
        }

        private void LogInfoWithXmlCompressor(string message)
        {
            // Messages longer than 10 lines are treated as a first line followed by XML. The first
            // line is kept as is, and the XML is compacted by removing line breaks and indentation
            // between tags.
            if (message.Split('\n').Length > 10)
            {
                using (StringReader strReader = new StringReader(message))
                {
                    var jsonPart = strReader.ReadLine();
                    var xmlPart = strReader.ReadToEnd();
                    // For example, ">" + newline + "    <" becomes "><", while short messages are
                    // logged unchanged.
                    Log.Log.Info(jsonPart + (Environment.NewLine + System.Text.RegularExpressions.Regex.Replace(xmlPart, ">" + Environment.NewLine + @"\s+<|>" + Environment.NewLine + "<", "><", System.Text.RegularExpressions.RegexOptions.Multiline)));
                }
            }
            else
            {
                Log.Log.Info(message);
            }
        }
    }
}
