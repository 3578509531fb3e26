/*
 * Drives one vending machine box over a short-lived TCP connection, turning adapter operations
 * into device commands and device status polls into adapter events. Each hardware operation takes
 * _syncRoot, opens a fresh connection in TCPConnect, polls the shared status helper _state until
 * the machine reaches the expected state, fires events through the base class, and disposes the
 * connection in a finally block. OnInitialize must run first, because it sets the address, port
 * and box number and creates _state; before that, TCPConnect refuses to connect. The cancel
 * methods only set flags without locking, so a long operation that holds the lock can see them in
 * its polling loops. Results of a mass dispense are gathered in _pickTransactions and returned
 * through GetContext.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Contracts;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class NorteTorAdapter : AdapterBase, ILantarioAdapter
    {
        private List<int> _dispenseFlowStates = new List<int> { 50, 45, 43, 40, 35, 30 };
        /// <summary>
        /// Stays null until OnInitialize accepts an address, and TCPConnect refuses to connect
        /// while it is empty, so every hardware operation depends on initialization.
        /// </summary>
        private string IPAddress;
        /// <summary>
        /// Starts with the configured default port. OnInitialize replaces it with the port given in
        /// the settings address, or falls back to the default again when the address carries none.
        /// </summary>
        private int TCPPortNo = NorteTorSettings.Instance.PortNo;
        /// <summary>
        /// Defaults to 1 and is replaced by the box number from the settings. The same value is
        /// also pushed into the command builder, used in the settings file path and included in
        /// GetName.
        /// </summary>
        private short BoxNo = 1;
        /// <summary>
        /// The three cancel flags are set by the Cancel methods without taking _syncRoot and are
        /// read inside the polling loops of operations that hold the lock. Each matching operation
        /// clears its own flag when it starts.
        /// </summary>
        private bool _cancelPickManyRequested = false;
        private bool _cancelOpenDoorRequested = false;
        private bool _cancelOpenRoloRequested = false;
        /// <summary>
        /// Serializes Lock, MassDispenseSimple, OpenDoorsInternal, OpenRoloInternal,
        /// LocationChangeLightStatus, GetCurrentState, RescanGroup and
        /// RescanConfiguration against each other.
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// Shared by every operation. OnInitialize assigns its BoxNumber, so commands built before
        /// initialization carry the builder's default box.
        /// </summary>
        private ASK200CommandBuilder _commandBuilder;
        /// <summary>
        /// Holds the connection of the operation in progress. TCPConnect replaces it, TCPDispose
        /// nulls it, and the helper methods below use it without checking whether it is connected.
        /// </summary>
        private TCPAgent _tcp;
        /// <summary>
        /// Created in OnInitialize. GetState refreshes StatusLast, which the wait loops read for
        /// door, rolo and dispensing count values.
        /// </summary>
        private ASK200StatusRecHelper _state;
        private MessageHandler _messageHandler;
        /// <summary>
        /// Cleared at the start of each mass dispense and filled with one transaction per pick
        /// location that reaches an outcome. GetContext exposes its data afterwards.
        /// </summary>
        private PickTransactions _pickTransactions;

        public ITestLogger TestLogger { get; set; }

        /// <summary>
        /// The command builder and transaction list exist from construction on. The message handler
        /// is created on a thread-pool task, so _messageHandler may still be null for a short time
        /// after the constructor returns.
        /// </summary>
        public NorteTorAdapter()
            : base()
        {
            _commandBuilder = new ASK200CommandBuilder();
            _pickTransactions = new PickTransactions();
            Task.Run(new Action(RunWnd));
        }

        /// <summary>
        /// Runs on the task started by the constructor. It subscribes before calling Start, so no
        /// message received after startup is missed by messageHandler_MessageReceived.
        /// </summary>
        private void RunWnd()
        {
            _messageHandler = new MessageHandler();
            _messageHandler.MessageReceived += messageHandler_MessageReceived;
            _messageHandler.Start();
        }

        /// <summary>
        /// Rejects a blank or invalid address and a box number of zero or less, setting
        /// ErrorDescription and returning false before any state changes. Outside test mode it
        /// starts the machine applications first. Only then does it store the address, port and box
        /// number and create the status helper with the builder's STATE command.
        /// </summary>
        protected override bool OnInitialize(InitializeSettings settings)
        {
            base.OnInitialize(settings);

            if (string.IsNullOrWhiteSpace(settings.IPAddress) || !NetHelper.IsIPAddressValid(settings.IPAddress))
            {
                ErrorDescription = $"{GetName()}: IP address '{ settings.IPAddress }' is invalid.";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }
            else if (settings.BoxNumber <= 0)
            {
                ErrorDescription = $"{GetName()}: Box number '{settings.BoxNumber}' is invalid.";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }

            string errMessage;
            // Test mode skips starting the applications. When startup fails, the error message
            // from the process manager becomes ErrorDescription and the adapter stays
            // uninitialized.
            if (!NorteTorSettings.Instance.IsTest && !ASK200ProcessManager.StartMachineApplications(DeviceId, out errMessage))
            {
                ErrorDescription = errMessage;
                return false;
            }

            // The address and port are parsed separately from the same setting string. When the
            // port part is missing, the configured default port is kept.
            IPAddress = NetHelper.GetIPAddress(settings.IPAddress);
            TCPPortNo = NetHelper.GetPortNo(settings.IPAddress) ?? NorteTorSettings.Instance.PortNo;
            BoxNo = _commandBuilder.BoxNumber = settings.BoxNumber;
            _state = new ASK200StatusRecHelper(GetName(), _commandBuilder.CommandSTATE());

            VendingMachinesEventSource.Log.Info($"{GetName()} is initialized with '{IPAddress}' / Port:{TCPPortNo} / BoxNo:{BoxNo}");

            return true;
        }

        /// <summary>
        /// Returns false while no address is stored, or when the request names a different address
        /// or port, or a positive box number other than BoxNo. An empty request address or a box
        /// number of zero or less counts as matching, and the base check then decides.
        /// </summary>
        public override bool IsInitialized(InitializeSettings request)
        {
            if (string.IsNullOrWhiteSpace(IPAddress) ||
                ((!string.IsNullOrWhiteSpace(request.IPAddress) && (IPAddress != NetHelper.GetIPAddress(request.IPAddress) || TCPPortNo != (NetHelper.GetPortNo(request.IPAddress) ?? NorteTorSettings.Instance.PortNo)))
                    || ((request.BoxNumber > 0) && (request.BoxNumber != BoxNo))))
            {
                return false;
            }

            return base.IsInitialized(request);
        }

        /// <summary>
        /// Lock, RescanConfiguration and ShowLocation read the first pick location, so only these
        /// three require valid pick locations. The other operation types pass through without
        /// validation.
        /// </summary>
        private void ValidateSettings(OperationType operationType, PickOperationSettings operationSettings)
        {
            switch (operationType)
            {
                case OperationType.Lock:
                case OperationType.RescanConfiguration:
                case OperationType.ShowLocation:
                    ValidatePickLocations(operationSettings, true, true, GetName());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Dispatches one operation type to its private handler and returns that handler's result.
        /// Initialize and Reset do nothing here and return true. Any other unlisted type throws.
        /// </summary>
        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            ValidateSettings(operationType, operationSettings);

            // The null-conditional only guards a missing list. The cases that dereference location
            // are exactly the ones validated above.
            var location = operationSettings.PickLocations?.FirstOrDefault();

            switch (operationType)
            {
                case OperationType.Lock:
                    return Lock(location.HardwareAddress, location.Location);
                case OperationType.RescanConfiguration:
                    {
                        return RescanConfiguration(location);
                    }
                case OperationType.ShowLocation:
                    return LocationChangeLightStatus(location.Location, 1);
                case OperationType.CancelPickMany:
                    return CancelPickMany();
                case OperationType.CancelOpenDoor:                    
                    return CancelOpenDoor();
                case OperationType.CancelOpenRolo:
                    return CancelOpenRolo();
                case OperationType.OpenRolo:
                    return OpenRoloInternal();
                case OperationType.OpenDoor:
                    return OpenDoorsInternal();
                default:
                    throw new ArgumentNullException($"{GetName()}: Ivalid argument operationType");
                case OperationType.Initialize:
                case OperationType.Reset:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Validates the locations and then runs the whole batch under the lock in
        /// MassDispenseSimple.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, true, true, GetName());
            // The flag is cleared before the lock is taken. A cancel that arrives while this call
            // still waits for another operation therefore remains set and cancels this batch.
            _cancelPickManyRequested = false;
            return MassDispenseSimple(operationSettings.PickLocations);
        }

        /// <summary>
        /// Returns the transactions recorded by the most recent mass dispense. Because the list is
        /// cleared when the next dispense starts, the caller should read it before starting another
        /// one.
        /// </summary>
        public override object GetContext()
        {
            return _pickTransactions.GetContextData();
        }

        /// <summary>
        /// Only raises the flag. MassDispenseSimple checks it before picking, inside
        /// WaitForPickStatus and before each location, and reports the remaining locations as
        /// cancelled.
        /// </summary>
        private bool CancelPickMany()
        {
            _cancelPickManyRequested = true;
            VendingMachinesEventSource.Log.Info($"{GetName()}: Cancel pickMany operation is requested.");
            return true;
        }

        private bool CancelOpenDoor()
        {
            _cancelOpenDoorRequested = true;
            VendingMachinesEventSource.Log.Info($"{GetName()}: Cancel openDoor operation is requested.");
            return true;
        }
        private bool CancelOpenRolo()
        {
            _cancelOpenRoloRequested = true;
            VendingMachinesEventSource.Log.Info($"{GetName()}: Cancel openRolo operation is requested.");
            return true;
        }

        /// <summary>
        /// Makes no device call. Taking _syncRoot makes the success report wait until any running
        /// serialized operation has finished.
        /// </summary>
        private bool Lock(string hardwareAddress, string location)
        {
            lock (_syncRoot)
            {
                VendingMachinesEventSource.Log.Info($"{GetName()}: Lock operation succeeded for '{hardwareAddress}' (location: {location}).");
                return true;
            }
        }

        /// <summary>
        /// Dispenses every location in one connection. It checks error states, waits until neither
        /// the door nor the rolo blocks picking, waits for OK status, turns the light on, issues
        /// one dispense per location and derives each dispensed quantity from the machine's running
        /// dispensing count. Afterwards it takes a photo and opens the rolo. The result is true
        /// whenever transactions were recorded, even when later steps fail.
        /// </summary>
        private bool MassDispenseSimple(IEnumerable<PickItemLocation> pickItemLocations)
        {
            lock (_syncRoot)
            {
                // Cleared before the test-mode check, so a test-mode run leaves GetContext with no
                // transactions.
                _pickTransactions.Clear();

                #region check Test mode

                if (NorteTorSettings.Instance.IsTest)
                {
                    Thread.Sleep(2000);
                    VendingMachinesEventSource.Log.Info($"{GetName()}: Adapter is in test mode.");
                    return true;
                }

                #endregion

                // Set only on the two early exits that happen before the light is switched on. The
                // finally block uses it to skip switching the light off.
                bool canceled = false;
                try
                {
                    if (!TCPConnect())
                    {
                        return false;
                    }

                    if (!CheckErrorStates())
                    {
                        return false;
                    }

                    // Only the first location is passed, and it is used just to address the custom
                    // user-interface events about a blocking door or rolo.
                    bool canPick = WaitForPickStatus(pickItemLocations.First());

                    // WaitForPickStatus returns true on cancel as well, so the flag is checked
                    // again here. Every location gets a transaction without a quantity and a
                    // cancelled event, and the method reports success.
                    if (_cancelPickManyRequested)
                    {
                        foreach (var pickLocation in pickItemLocations)
                        {
                            _pickTransactions.AddTransaction(null, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);
                            ProcessOperationResult(pickLocation, EventType.OperationCancelled);
                        }

                        VendingMachinesEventSource.Log.Info($"{GetName()}: Canceling of massDispense operation for device '{StorageDeviceId}'");
                        return true;
                    }

                    if (!canPick)
                    {
                        canceled = true;
                        return false;
                    }

                    // Only 5 seconds of polling are allowed here. On failure, the last status code
                    // is exposed through ErrorData for the user-facing message.
                    if (!WaitForStatusOK(5, "mass dispense initialization"))
                    {
                        ErrorToken = ResourceTokens.DeviceNotReadyWithCode;
                        ErrorData = new Dictionary<string, string>
                        {
                            { "CODE", _state.StatusLast.State.ToString() },
                            { "NAME", String.Empty },

                        };
                        ErrorDescription = $"{GetName()}: incorrect status '{ _state.StatusLast }' in storage device '{StorageDeviceId}'";
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: incorrect status ({_state.StatusLast })");
                        canceled = true;
                        return false;
                    }


                    // Baseline for the differences below. The machine reports a cumulative count,
                    // so each location's quantity is the new count minus this baseline, and
                    // processSuccessfulDispense advances the baseline.
                    var countOfDispense = _state.StatusLast.DispensingCount;
                    int dispenseCounter = 0;
                    long pickQuantityCount = 0;

                    // Turned on after all the pre-checks have passed. From here on, canceled stays
                    // false, so the finally block switches the light off again.
                    Outputs.SwitchLight(_tcp, _commandBuilder, ASK200OutputState.On);

                    foreach (var pickLocation in pickItemLocations)
                    {
                        // A cancel that arrives during the batch leaves the locations already
                        // processed as they are. Each remaining location gets a transaction
                        // without a quantity and a cancelled event.
                        if (_cancelPickManyRequested)
                        {
                            _pickTransactions.AddTransaction(null, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);
                            ProcessOperationResult(pickLocation, EventType.OperationCancelled);
                            VendingMachinesEventSource.Log.Info($"{GetName()}: Canceling of massDispense operation for item '{pickLocation.ItemId}' and location '{pickLocation.Location}'");
                            continue;
                        }
                        else
                        {
                            ProcessOperationResult(pickLocation, EventType.OperationStarted);

                            // The location string goes through ParseLocationName twice before
                            // being placed in the dispense command, together with quantity, item
                            // id and fixed values.
                            var response = _tcp.SendAndWaitSuccessResponse(
                                _commandBuilder.CommandEISSUE(
                                                            LocationParser.ParseLocationName(
                                                                LocationParser.ParseLocationName(pickLocation.Location)), pickLocation.Quantity, 1, pickLocation.ItemId, "personname", "surname", 2),
                                                            1000);

                            // A position the machine does not know is reported as a device-state
                            // failure for this location only. The loop continues with the next
                            // location and adds no transaction.
                            if (_commandBuilder.IsError_DispensePositionNotExisting(response))
                            {
                                ProcessOperationResult(pickLocation, EventType.OperationFailedDeviceState);
                                VendingMachinesEventSource.Log.Failure($"{GetName()}: MassDispense operation failure - position does not exist: {pickLocation.Location}, item: '{pickLocation.ItemId}'. Device response: {response}");
                            }
                            else if (ASK200CommandBuilder.IsResponseSuccess(response))
                            {
                                // Shared by the three outcome branches below. It logs a mismatch
                                // when the dispensed count differs from the requested quantity,
                                // records the actual count in the event and the transaction, and
                                // advances the baseline. Example: baseline 10, device reports 13 →
                                // 3 dispensed and baseline 13; the next location reports 15 → 2.
                                Action<long> processSuccessfulDispense = (long currentDispenseCount) =>
                                {
                                    if (currentDispenseCount != pickLocation.Quantity)
                                    {
                                        VendingMachinesEventSource.Log.DispenseQuantityMismatch(DeviceId, currentDispenseCount,
                                            pickLocation.Quantity);
                                    }
                                    else
                                    {
                                        VendingMachinesEventSource.Log.Info($"{GetName()}: MassDispense operation succeeded for '{ pickLocation.HardwareAddress }' (location: {pickLocation.Location}, itemID: { pickLocation.ItemId }, response: { response }).");
                                    }

                                    ProcessOperationResult(pickLocation, EventType.OperationFinished, (int)currentDispenseCount);
                                    _pickTransactions.AddTransaction((int)currentDispenseCount, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);
                                    countOfDispense += currentDispenseCount;
                                    pickQuantityCount += currentDispenseCount;
                                };

                                // Counts locations whose dispense command the machine accepted,
                                // whatever quantity they finally yield. The post-batch photo and
                                // rolo steps depend on it.
                                dispenseCounter += 1;

                                // Two sequential waits of up to 60 each, first for issue state 4
                                // or 5 and then for 6, with 1000 passed to the second wait. Either
                                // timing out takes this branch.
                                if (!_state.WaitForIssueState(60, _tcp, new int[] { 4, 5 })
                                    || !_state.WaitForIssueState(60, _tcp, new int[] { 6 }, 1000))// wait 1 secs for processing last dispense cunt
                                {
                                    VendingMachinesEventSource.Log.Failure($"{GetName()}: Wait mass dispense status 4/5 or 6 timeouted when dispensing item '{pickLocation.ItemId}' from location '{pickLocation.Location}'.");

                                    // Even after a timeout the machine may have dispensed part of
                                    // the quantity, so the count difference decides between a
                                    // cancelled result (no change) and a partial success.
                                    var currentDispenseCount = _state.StatusLast.DispensingCount - countOfDispense;
                                    if (currentDispenseCount == 0)
                                    {
                                        _pickTransactions.AddTransaction(null, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);
                                        ProcessOperationResult(pickLocation, EventType.OperationCancelled);
                                    }
                                    else
                                    {
                                        processSuccessfulDispense(currentDispenseCount);
                                    }
                                }
                                else if (WaitForStatusOK(60, "mass dispense"))
                                {
                                    // A zero difference still finishes the location, with a real
                                    // quantity of 0 and a transaction of 0 rather than a cancelled
                                    // result.
                                    var currentDispenseCount = _state.StatusLast.DispensingCount - countOfDispense;
                                    if (currentDispenseCount != 0)
                                    {
                                        processSuccessfulDispense(currentDispenseCount);
                                    }
                                    else
                                    {
                                        ProcessOperationResult(pickLocation, EventType.OperationFinished, 0);
                                        _pickTransactions.AddTransaction(0, pickLocation.LocationId, pickLocation.LocationRule, CustomerId, StorageDeviceId);
                                        VendingMachinesEventSource.Log.Verbose($"{GetName()}: MassDispense operation - zero dispensed quantity.");
                                    }
                                }
                                else
                                {
                                    // The machine never returned to OK. Only a positive difference
                                    // is recorded; otherwise this location gets no event or
                                    // transaction beyond the started event.
                                    var currentDispenseCount = _state.StatusLast.DispensingCount - countOfDispense;
                                    if (currentDispenseCount > 0)
                                    {
                                        processSuccessfulDispense(currentDispenseCount);
                                    }
                                    VendingMachinesEventSource.Log.Failure($"{GetName()}: MassDispense operation - invalid machine status after dispense: { pickLocation.HardwareAddress } / { pickLocation.Location }. Device state: { _state.StatusLast }");
                                }
                            }
                            else
                            {
                                VendingMachinesEventSource.Log.Failure($"{GetName()}: MassDispense operation failure - machine response is not successful: { pickLocation.HardwareAddress } / { pickLocation.Location }. Device response: { response }");
                            }
                        }
                    }

                    // Reached when no dispense command was accepted, including a batch where every
                    // location was cancelled. The photo and rolo steps are skipped and true is
                    // returned.
                    if (dispenseCounter == 0)
                    {
                        return true; //dispense items failed
                    }

                    // Taken once for the whole batch after the last location and before the rolo
                    // opens.
                    Outputs.MakePickPhoto(_tcp, _commandBuilder);

                    // The rolo opens either when the machine returns to OK within 60 seconds or,
                    // failing that, when at least one item was counted. False is returned only if
                    // opening fails and no transaction was recorded, so recorded dispenses still
                    // end with PickAccepted.
                    if (WaitForStatusOK(60, "mass dispense for rolo"))
                    {
                        if (!OpenRoloAfterDispense() && _pickTransactions.IsEmpty)
                        {
                            return false;
                        }

                        ProcessOperationResult(null, EventType.PickAccepted);
                        return true;
                    }
                    else if (pickQuantityCount > 0)
                    {
                        if (!OpenRoloAfterDispense() && _pickTransactions.IsEmpty)
                        {
                            return false;
                        }

                        ProcessOperationResult(null, EventType.PickAccepted);
                        return true;
                    }
                    // Reached when the machine did not return to OK and nothing was counted.
                    return false;
                }
                catch (Exception ex)
                {
                    // Any exception, including a failed device call in the middle of the batch,
                    // sets the error token and description. The result is still true when
                    // transactions were already recorded, so partial results stay available
                    // through GetContext.
                    ErrorToken = "OpenLocationFailed";
                    ErrorDescription = $"Error on {GetName()} when picking from location '{ pickItemLocations.First().LocationId }': { ex.Message }";
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: MassDispense operation error: {ExceptionHelper.ExeptionToString(ex)}");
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
                        // Switching the light off has its own try block, so a failure there is
                        // only logged and TCPDispose still runs.
                        if (!canceled)
                        {
                            if (_tcp != null)
                            {
                                Outputs.SwitchLight(_tcp, _commandBuilder, ASK200OutputState.Off);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: error switching light: {ex.Message}");
                    }
                    TCPDispose();
                }
            }
        }

        /// <summary>
        /// Sends the rolo output command and then polls until the rolo reports open. False on a
        /// rejected command or a timeout; in the timeout case WaitForRoloIsOpened has already set
        /// the error fields.
        /// </summary>
        private bool OpenRoloAfterDispense()
        {
            if (Outputs.OpenRolo(_tcp, _commandBuilder))
            {
                if (!WaitForRoloIsOpened())
                {
                    return false;
                }

                VendingMachinesEventSource.Log.Info($"{GetName()}: Rolo opened");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picking is blocked while the door is open or the rolo is on. One user-interface event is
        /// sent at the start, then the status is polled once per second until the block clears, a
        /// cancel arrives, or the hour-long budget runs out (false).
        /// </summary>
        private bool WaitForPickStatus(PickItemLocation itemLocation)
        {
            var state = _state.GetState(_tcp);
            if (_cancelPickManyRequested)
            {
                return true;
            }

            // A null RoloOn counts as not blocking; only an explicit true blocks.
            var canNotPick = _state.StatusLast.IsDoorOpened || (_state.StatusLast.RoloOn.HasValue && _state.StatusLast.RoloOn.Value);
            if (canNotPick)
            {
                VendingMachinesEventSource.Log.Info($"{GetName()} State: {state} (pick blocking state)");
                if (_state.StatusLast.IsDoorOpened)
                {
                    // The door check comes first, so when both the door and the rolo block, the
                    // user only sees the door message.
                    SendCustomEvent(itemLocation, new string[] { ResourceTokens.DeviceDoorOpened, ResourceTokens.CloseDoorToContinue }, null);
                }
                else if (_state.StatusLast.RoloOn.HasValue)
                {
                    if (_state.StatusLast.RoloOn.Value)
                    {
                        SendCustomEvent(itemLocation, new string[] { ResourceTokens.WaitingDeviceToBeReady }, null);
                    }
                }
            }

            // 3600 iterations of a 1-second sleep. The post-decrement check allows exactly 3600
            // sleeps before returning false.
            int t = 1 * 60 * 60; //1 hour timeout
            while (canNotPick)
            {
                if (_cancelPickManyRequested)
                {
                    return true;
                }

                if (t-- <= 0)
                    return false;
                Thread.Sleep(1000);
                state = _state.GetState(_tcp);

                canNotPick = _state.StatusLast.IsDoorOpened || (_state.StatusLast.RoloOn.HasValue && _state.StatusLast.RoloOn.Value);
                if (canNotPick)
                {
                    VendingMachinesEventSource.Log.Info($"{GetName()} State: {state} (pick blocking state)");
                }
            }

            // Also runs when nothing blocked, so every successful return waits the helper's
            // minimum pause before the next command.
            ASK200Sync.WaitMin();
            return true;
        }

        /// <summary>
        /// Returns true when the door is open already or opens within the polling budget, and also
        /// when a cancel arrives. It sends the door command after an error check and a wait for OK
        /// that allows an open door.
        /// </summary>
        private bool OpenDoorsInternal()
        {
            // Cleared before the lock is taken, so a cancel sent while this call waits for the
            // lock still takes effect.
            _cancelOpenDoorRequested = false;
            // One counter serves both paths. The test path counts down to 100 (20 × 0.5 s ≈ 10 s),
            // and the real path polls every 0.5 s until the counter goes below zero (about 121
            // polls).
            int t = 120; // 60 secs timeout

            lock (_syncRoot)
            {
                #region check Test mode

                if (NorteTorSettings.Instance.IsTest)
                {
                    // Simulates the door opening after about 10 seconds while still honouring
                    // cancel requests. A cancel returns true without a DoorOpened event.
                    while (t-- > 100)
                    {
                        if (_cancelOpenDoorRequested)
                        {
                            return true;
                        }

                        Thread.Sleep(500);
                    }
                    VendingMachinesEventSource.Log.Info($"{GetName()}: Adapter is in test mode.");
                    VendingMachinesEventSource.Log.Info($"{GetName()}: OpenDoors operation succeeded.");
                    ProcessOperationResult(null, EventType.DoorOpened);
                    return true;
                }

                #endregion

                try
                {
                    if (TCPConnect())
                    {
                        // An open door is reported right away without sending any command.
                        _state.GetState(_tcp);
                        if (_state.StatusLast.IsDoorOpened)
                        {
                            ProcessOperationResult(null, EventType.DoorOpened);
                            return true;
                        }

                        if (!CheckErrorStates())
                        {
                            return false;
                        }

                        // The result is ignored; the door command is sent even when OK was not
                        // reached within 60 seconds.
                        WaitForStatusOK(60, "OpenDoors initialization", true);
                        // The response is only logged. Whether the door actually opened is decided
                        // by the status polling that follows.
                        var response = _tcp.Send(_commandBuilder.CommandDOOR("smart", 9999));
                        if (ASK200CommandBuilder.IsResponseSuccess(response))
                        {
                            VendingMachinesEventSource.Log.Info($"{GetName()}: OpenDoors operation succeeded (response: {response}).");
                        }
                        else
                        {
                            VendingMachinesEventSource.Log.Info($"{GetName()}: OpenDoors operation failure - machine response is not successful: {response}");
                        }

                        _state.GetState(_tcp);
                        // The loop ends on DoorOpened being true, a cancel, or the counter running
                        // out, but the success check below reads IsDoorOpened.
                        while (!(_state.StatusLast.DoorOpened.HasValue && _state.StatusLast.DoorOpened.Value))
                        {
                            if (_cancelOpenDoorRequested)
                            {
                                return true;
                            }

                            if (t-- < 0)
                                break;
                            Thread.Sleep(500);
                            _state.GetState(_tcp);
                        }

                        if (_state.StatusLast.IsDoorOpened)
                        {
                            ProcessOperationResult(null, EventType.DoorOpened);
                            return true;
                        }
                    }

                    // Also reached when TCPConnect fails, which leaves the door error token and
                    // the last status in the description.
                    ErrorToken = "CannotOpenDoor";
                    ErrorDescription = $"Cannot open door on {GetName()} machine (state: {_state?.StatusLast})";
                    return false;
                }
                catch (Exception ex)
                {
                    string errMessage = $"{GetName()}: OpenDoors operation error: {ExceptionHelper.ExeptionToString(ex)}";
                    VendingMachinesEventSource.Log.Failure(errMessage);
                    ErrorToken = "CannotOpenDoor";
                    ErrorDescription = errMessage;
                    return false;
                }
                finally
                {
                    TCPDispose();
                }
            }
        }

        /// <summary>
        /// Opens the rolo, fires RoloOpened, polls about 10 seconds for it to close again and fires
        /// RoloClosed even if it never reports closed. Only an exception or the rolo not opening
        /// yields false. A failed connection or a rejected command falls through to true.
        /// </summary>
        private bool OpenRoloInternal()
        {
            _cancelOpenRoloRequested = false;
            int t = 20;

            #region check Test mode

            if (NorteTorSettings.Instance.IsTest)
            {
                VendingMachinesEventSource.Log.Info($"{GetName()}: Adapter is in test mode.");
                // The test path counts 20 down to 10, about 5 seconds of 0.5-second sleeps. It
                // then simulates open and close with an 8-second gap, outside the lock.
                while (t-- > 10)
                {
                    if (_cancelOpenRoloRequested)
                    {
                        return true;
                    }

                    Thread.Sleep(500);
                }
                VendingMachinesEventSource.Log.Info($"{GetName()}: OpenRolo operation succeeded.");
                ProcessOperationResult(null, EventType.RoloOpened);
                Thread.Sleep(8000);
                VendingMachinesEventSource.Log.Info($"{GetName()}: CloseRolo operation succeeded.");
                ProcessOperationResult(null, EventType.RoloClosed);
                return true;
            }

            #endregion

            // The lock covers the whole try/catch/finally, so the connection is disposed before
            // the lock is released.
            lock (_syncRoot)
            try
            {
                if (TCPConnect())
                {
                    _state.GetState(_tcp);
                    // When the rolo is already on or the door is open, the method only reports
                    // RoloOpened and sends nothing.
                    if ((_state.StatusLast.RoloOn.HasValue && _state.StatusLast.RoloOn.Value) || _state.StatusLast.IsDoorOpened)
                    {
                        ProcessOperationResult(null, EventType.RoloOpened);
                        return true;
                    }

                    // Unlike the door path, this wait does not accept an open door, and its result
                    // is ignored.
                    WaitForStatusOK(60, "OpenRolo initialization", false);
                    if (ASK200CommandBuilder.IsResponseSuccess(_tcp.Send(_commandBuilder.CommandOUTPUT("ROLO", 1, 3, 8000))))
                    {
                        if (!WaitForRoloIsOpened())
                        {
                            return false;
                        }

                        ProcessOperationResult(null, EventType.RoloOpened);

                        t = 20; // 10 secs timeout
                        // The rolo counts as closed only when RoloOn has a value and that value is
                        // false; a missing value keeps polling until the counter runs out.
                        while (!(_state.StatusLast.RoloOn.HasValue && !_state.StatusLast.RoloOn.Value))
                        {
                            if (t-- < 0)
                                break;
                            Thread.Sleep(500);
                            _state.GetState(_tcp);
                        }

                        ProcessOperationResult(null, EventType.RoloClosed);
                    }
                }
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: OpenRolo operation error: {ExceptionHelper.ExeptionToString(ex)}");
                return false;
            }
            finally
            {
                TCPDispose();
            }

            return true;
        }

        /// <summary>
        /// Polls every 0.5 s with a counter of 20, so about 21 polls or roughly 10 seconds. A
        /// cancel of the rolo operation returns true immediately. On a timeout it sets the error
        /// token and description, which the callers rely on.
        /// </summary>
        private bool WaitForRoloIsOpened()
        {
            ASK200Sync.WaitMin();

            int t = 20; // 10 secs timeout

            _state.GetState(_tcp);
            while (!(_state.StatusLast.RoloOn.HasValue && _state.StatusLast.RoloOn.Value))
            {
                if (_cancelOpenRoloRequested)
                {
                    return true;
                }

                if (t-- < 0)
                    break;
                Thread.Sleep(500);
                _state.GetState(_tcp);
            }

            if (!(_state.StatusLast.RoloOn.HasValue && _state.StatusLast.RoloOn.Value))
            {
                ErrorToken = "RoloOpenError";
                ErrorDescription = $"Cannot open rolo (machine state: '{_state?.StatusLast}";
                VendingMachinesEventSource.Log.Failure($"{GetName()}: Incorrect status when opening rolo (state: {_state?.StatusLast})");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the find command for the location with the given light status. After a successful
        /// switch-on (status 1) it schedules a switch-off (status 0) 5 seconds later. Failures set
        /// different error tokens for an unknown position and for other rejected responses.
        /// </summary>
        private bool LocationChangeLightStatus(string location, int lightStatus)
        {
            #region check Test mode

            // Test mode returns before the lock is taken and schedules no switch-off.
            if (NorteTorSettings.Instance.IsTest)
            {
                VendingMachinesEventSource.Log.Info($"{GetName()}: Adapter is in test mode.");
                VendingMachinesEventSource.Log.Info($"{GetName()}: Location lightOn operation succeeded for (location: {location}).");
                return true;
            }

            #endregion

            // The lock covers the try block, so the connection is disposed before the lock is
            // released and the scheduled switch-off can take it again.
            lock (_syncRoot)
            try
            {
                if (TCPConnect())
                {
                    // The wake-up result is ignored; the find command is sent even when the
                    // machine is still asleep after 20 seconds.
                    WaitForWakeUp(20, "LocationLightOn initialization");
                    var response = _tcp.Send(_commandBuilder.CommandFIND(LocationParser.ParseLocationName(location), lightStatus));

                    if (ASK200CommandBuilder.IsResponseSuccess(response))
                    {
                        VendingMachinesEventSource.Log.Info($"{GetName()}: Location lightOn operation succeeded for (location: {location}, response: {response}).");
                        if (lightStatus == 1)
                        {
                            // The delayed call runs through this method again with status 0. It
                            // opens its own connection under the lock and schedules nothing
                            // further, because only status 1 schedules.
                            Task.Delay(5000).ContinueWith((Task taks) => LocationChangeLightStatus(location, 0));
                        }

                        return true;
                    }

                    if (_commandBuilder.IsError_DispensePositionNotExisting(response))
                    {
                        ErrorToken = "IncorrectMachineConfiguration";
                        ErrorDescription = $"{GetName()} location '{location}' does not exist. Device response: '{response}'";
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: Location lightOn operation failure - position does not exist: {location}. Device response: {response}");
                    }
                    else
                    {
                        ErrorToken = "ShowLocationFailed";
                        ErrorDescription = $"{GetName()} error on show location '{location}'. Device response: '{response}'";
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: Location lightOn operation failure - machine response is not successful: {location}. Device response: {response}");
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: Location lightOn operation error: {ExceptionHelper.ExeptionToString(ex)}");
                return false;
            }
            finally
            {
                TCPDispose();
            }
        }

        /// <summary>
        /// Runs a full group rescan: waits for OK, sends the group-find command, then waits in turn
        /// for statuses 7040, 5041 and 1000 within 60, 120 and 30 seconds. When the location
        /// configuration file appears, it writes a settings file that includes empty shelves and
        /// fires the finished event with that file's path.
        /// </summary>
        private bool RescanGroup()
        {
            lock (_syncRoot)
            {
                try
                {
                    var storage = new ASK200Storage();

                    #region check Test mode

                    if (NorteTorSettings.Instance.IsTest)
                    {
                        string testFilePath = string.IsNullOrWhiteSpace(VendingMachinesSettings.Instance.RescanConfigurationFile)
                            ? "test-ssbox.csv"
                            : VendingMachinesSettings.Instance.RescanConfigurationFile;

                        VendingMachinesEventSource.Log.Info($"{GetName()}: Adapter is in test mode.");
                        VendingMachinesEventSource.Log.Info($"{GetName()}: RescanGroups operation succeeded, response: {testFilePath}.");
                        SendRescanConfigurationFinishedEvent(testFilePath);
                        return true;
                    }

                    #endregion

                    if (TCPConnect())
                    {
                        // An open door is accepted here. The 30-second budget also covers waking
                        // the machine from sleep in WaitForStatusOK.
                        if (!WaitForStatusOK(30, "INIT", true))
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: invalid initial status '{ _state.StatusLast }'.");
                            return false;
                        }

                        var response = _tcp.Send(_commandBuilder.CommandACDFINDGROUP());
                        // Both the command response and the first expected status must succeed.
                        // Either failure logs the response and stops the rescan.
                        if (!(ASK200CommandBuilder.IsResponseSuccess(response) && _state.WaitForSpecificStatus(7040, 60, "ACDFINDGROUP", _tcp)))
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: error processing ACDFINDGROUP '{ response }'.");
                            return false;
                        }

                        if (!_state.WaitForSpecificStatus(5041, 120, "HOME", _tcp))
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: invalid status (5041 - after ACDFINDGROUP expected moving to HOME) '{ _state.StatusLast }'.");
                            return false;
                        }

                        if (!_state.WaitForSpecificStatus(1000, 30, "HOME", _tcp))
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: invalid status (1000 - expected status) '{ _state.StatusLast }'.");
                            return false;
                        }

                        string locationConfigPath = null;
                        // Only the file's presence is checked. The path it yields is logged, then
                        // replaced by the generated settings file that the event carries.
                        if (WaitForLocationConfig(ref locationConfigPath))
                        {
                            VendingMachinesEventSource.Log.Info($"{GetName()}: RescanGroups operation succeeded, response: {locationConfigPath}.");
                            locationConfigPath = CreateSettingsFile(storage, addEmptyShelves: true);
                            SendRescanConfigurationFinishedEvent(locationConfigPath);
                            return true;
                        }
                        else
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: RescanGroups operation failure - machine response is not successful.");
                        }
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: RescanConfiguration operation error: {ExceptionHelper.ExeptionToString(ex)}");
                    return false;
                }
                finally
                {
                    TCPDispose();
                }
            }
        }

        /// <summary>
        /// With an empty location string it falls back to the full group rescan. Otherwise it
        /// treats the string as shelf numbers, rescans only the shelves storage reports as new,
        /// grouped into ranges, and then waits for the configuration file as RescanGroup does,
        /// writing the settings file without empty shelves.
        /// </summary>
        private bool RescanConfiguration(PickItemLocation location)
        {
            if (string.IsNullOrEmpty(location.Location))
            {
                return RescanGroup();
            }

            // Splits on ';' and ',' and drops empty entries, so "3;5,,7" gives 3, 5 and 7. The
            // parse is lazy: a non-numeric entry throws only when the sequence is enumerated
            // inside the try block below, where it is logged and turns into false.
            var locations = location.Location.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x));


            lock (_syncRoot)
            {
                try
                {
                    var storage = new ASK200Storage();

                    #region check Test mode

                    if (NorteTorSettings.Instance.IsTest)
                    {
                        string testFilePath = string.IsNullOrWhiteSpace(VendingMachinesSettings.Instance.RescanConfigurationFile)
                            ? "test-ssbox.csv"
                            : VendingMachinesSettings.Instance.RescanConfigurationFile;

                        VendingMachinesEventSource.Log.Info($"{GetName()}: Adapter is in test mode.");
                        VendingMachinesEventSource.Log.Info($"{GetName()}: RescanConfiguration operation succeeded for location: {string.Join(",",locations)}, response: {testFilePath}.");
                        SendRescanConfigurationFinishedEvent(testFilePath);
                        return true;
                    }

                    #endregion

                    if (TCPConnect())
                    {
                        if (!CheckErrorStates())
                        {
                            return false;
                        }

                        if (!WaitForStatusOK(30, "INIT", true))
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: invalid initial status '{_state.StatusLast}'.");
                            return false;
                        }
                        // When this returns null or nothing, no position search is sent and the
                        // method goes straight to waiting for the configuration file.
                        var availableShelves = storage.UpdateForAvailableShelves(locations, BoxNo);

                        if (availableShelves!=null && availableShelves.Count() > 0) //checking new shelves
                        {
                            // Each group has a Start and an End and becomes one position-search
                            // command covering that range.
                            var shelvesGroups = new ShelvesSplitter(availableShelves).GetShelvesGroups();

                            foreach (var shelvesGroup in shelvesGroups)
                            {
                                int start = shelvesGroup.Start;
                                int end = shelvesGroup.End;

                                VendingMachinesEventSource.Log.Info($"{GetName()}: ACDFINDPOSITION for shelf {shelvesGroup.Start} - {shelvesGroup.End}");

                                var response = _tcp.Send(_commandBuilder.CommandACDFINDPOSITION(start, end));
                                if (!ASK200CommandBuilder.IsResponseSuccess(response))
                                {
                                    VendingMachinesEventSource.Log.Failure($"{GetName()}: error processing ACDFINDPOSITION '{response}'.");
                                    return false;
                                }

                                // Each range may take up to 3600 seconds to return to OK. One
                                // failing range ends the whole rescan with false, leaving the
                                // later ranges unsearched.
                                if (!WaitForStatusOK(3600, "ACDFINDPOSITION", true))
                                {
                                    VendingMachinesEventSource.Log.Failure($"{GetName()}: invalid status (OK - processing ACDFINDPOSITION) '{_state.StatusLast}'.");
                                    return false;
                                }
                            }
                        }

                        string locationConfigPath = null;
                        if (WaitForLocationConfig(ref locationConfigPath))
                        {
                            VendingMachinesEventSource.Log.Info($"{GetName()}: RescanConfiguration operation succeeded for location: {string.Join(",",locations)}, response: {locationConfigPath}.");
                            locationConfigPath = CreateSettingsFile(storage, addEmptyShelves: false);
                            SendRescanConfigurationFinishedEvent(locationConfigPath);
                            return true;
                        }
                        else
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: RescanConfiguration operation failure - machine response is not successful: {string.Join(",", locations)}.");
                        }
                    }
                    return false;
                }
                catch (Exception ex )
                {
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: RescanConfiguration operation error: {ExceptionHelper.ExeptionToString(ex)}");
                    return false;
                }
                finally
                {
                    TCPDispose();
                }
            }
        }

        /// <summary>
        /// Writes the shelf layout as one ';'-joined line into a new temporary file and returns its
        /// path, or null after logging an exception. It uses stored shelf data only, sends nothing
        /// to the machine, and does not take the lock.
        /// </summary>
        public string GetLayoutConfiguration()
        {
            try
            {
                var outputFile = System.IO.Path.GetTempFileName();

                List<Ask200Shelf> shelves = null;

                #region check Test mode

                if (NorteTorSettings.Instance.IsTest)
                {
                    VendingMachinesEventSource.Log.Info($"{GetName()}: Adapter is in test mode.");
                    string testFilePath = "test-ssbox.csv";
                    // Skips the CSV header line, takes the first two characters of the third ';'
                    // field of each row and removes duplicates. A row with fewer than three fields
                    // or a short third field throws and ends in the catch.
                    var allGroups = string.Join(";",
                                                File.ReadAllLines(testFilePath).Skip(1).Select(x => x.Split(new[] { ';' })[2].Substring(0, 2)).Distinct().ToArray());

                    using (var sw = new StreamWriter(outputFile, false))
                    {
                        sw.Write(allGroups);
                    }
                    return outputFile;
                }

                ASK200Storage storage = new ASK200Storage();
                // Shelves come from local storage for this box only.
                shelves = storage.GetShelfList(BoxNo);

                #endregion

                using (var sw = new StreamWriter(outputFile, false))
                {
                    sw.Write(string.Join(";", shelves.Select(x => x.Name)));
                }

                return outputFile;
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: GetLayoutConfiguration operation error: {ExceptionHelper.ExeptionToString(ex)}");
                return null;
            }
        }

        /// <summary>
        /// Wraps the helper's interruption check and translates a failure into the unexpected-state
        /// error token, with the last status in the description. Callers return false right after.
        /// </summary>
        private bool CheckErrorStates()
        {
            if (!_state.CheckInterruptionStates(_tcp, _commandBuilder))
            {
                ErrorToken = "UnexpectedMachineState";
                ErrorDescription = $"{GetName()}: vending machine in unexpected state '{ _state.StatusLast }'";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overwrites the storage's settings file with a header line "1" followed by one
        /// ';'-separated line per location of this box, and returns the file path for the
        /// rescan-finished event.
        /// </summary>
        private string CreateSettingsFile(ASK200Storage storage, bool addEmptyShelves)
        {
            string outputFile = storage.GetSettingsFileName();
            var locations = storage.GetLocations(BoxNo, addEmptyShelves);

            using (var sw = new StreamWriter(outputFile, false))
            {
                sw.WriteLine("1");
                foreach (var location in locations)
                {
                    // Invariant culture keeps '.' as the decimal separator. Each coordinate and
                    // size is right-aligned in 8 characters with two decimals, so 12.5 becomes "
                    // 12.50". A numeric name is zero-padded to two digits, so 3 becomes "03".
                    sw.WriteLine(FormattableString.Invariant($"1;1;{location.Name:00};{location.AxisX,8:0.00};{location.AxisY,8:0.00};2;{location.PositionWidth,8:0.00};{location.PositionDepth,8:0.00};{location.PositionCode}"));
                }
            }

            return outputFile;
        }

        /// <summary>
        /// The file path travels in the Location field of the event parameters.
        /// </summary>
        private void SendRescanConfigurationFinishedEvent(string locationConfigurationPath)
        {
            base.FireEvent(EventType.RescanConfigurationFinished, new EventParams
            {
                Location = locationConfigurationPath,
            });
        }

        /// <summary>
        /// Returns true at once when the machine is not sleeping. Otherwise it sends INIT, waits 4
        /// seconds and polls once per second, giving up after about timeout further polls.
        /// </summary>
        private bool WaitForWakeUp(int timeout, string forOperation)
        {
            ASK200Sync.WaitMin();

            VendingMachinesEventSource.Log.Info($"{GetName()}: waiting for wakeUp, operation: {forOperation}, timeout: {timeout}s");

            int currentTimeout = timeout;
            string state = _state.GetState(_tcp);
            if (!_commandBuilder.CheckState_Sleep(state))
            {
                return true;
            }

            // The INIT response is not checked. Only the polled state shows whether the machine
            // woke up.
            _tcp.Send(_commandBuilder.CommandINIT());
            Thread.Sleep(4000);

            state = _state.GetState(_tcp);

            while (_commandBuilder.CheckState_Sleep(state))
            {
                // The log message reports the counter after it has been decremented, not the
                // original timeout.
                if (timeout-- <= 0)
                {
                    VendingMachinesEventSource.Log.Info($"{GetName()}: waiting for wakeUp with result - timeout, State:{state} (timeout: {timeout})");
                    return false;
                }

                Thread.Sleep(1000);

                state = _state.GetState(_tcp);
                VendingMachinesEventSource.Log.Info($"{GetName()} State: {state} ({currentTimeout - timeout})");
            }

            ASK200Sync.WaitMin();
            return true;
        }
        /// <summary>
        /// Polls the state once per second until the command builder calls it OK, optionally
        /// counting an open door as OK. A sleeping machine is sent INIT first. With timeout 5, the
        /// loop sleeps 5 times before returning false on the sixth check.
        /// </summary>
        private bool WaitForStatusOK(int timeout, string forOperation, bool allowDoorOpened = false)
        {
            ASK200Sync.WaitMin();

            VendingMachinesEventSource.Log.Info($"{GetName()}: waiting for ok status, operation: {forOperation}, door opened: {allowDoorOpened}, timeout: {timeout}s");

            #region Check current status - if OK - finish

            int currentTimeout = timeout;
            string state = _state.GetState(_tcp);

            #region reinitialize machine

            // The state string read before INIT is kept. The first loop check therefore still sees
            // the sleeping state, and the first fresh read comes after one further second.
            if (_commandBuilder.CheckState_Sleep(state))
            {
                _tcp.Send(_commandBuilder.CommandINIT());
                Thread.Sleep(4000);
            }

            #endregion

            while (!_commandBuilder.CheckState_OK(state, allowDoorOpened))
            {
                if (timeout-- <= 0)
                {
                    return false;
                }

                Thread.Sleep(1000);

                state = _state.GetState(_tcp);
                // The number in parentheses is the seconds elapsed so far, taken as the original
                // timeout minus the remaining counter.
                VendingMachinesEventSource.Log.Info($"{GetName()} State: {state} ({currentTimeout - timeout})");
            }

            ASK200Sync.WaitMin();
            return true;

            #endregion
        }

        /// <summary>
        /// Returns the raw response to the STATE command, or an empty string when the connection
        /// fails. Exceptions are not caught here; the finally block only makes sure the connection
        /// is disposed before they propagate.
        /// </summary>
        public string GetCurrentState()
        {
            string response = string.Empty;
            lock (_syncRoot)
            {
                try
                {
                    if (TCPConnect())
                    {
                        response = _tcp.Send(_commandBuilder.CommandSTATE());
                    }
                }
                finally
                {
                    TCPDispose();
                }
            }

            return response;
        }

        /// <summary>
        /// Builds the expected file path by formatting the configured pattern with the box number,
        /// then checks for the file once per second up to 60 times. It returns false when the file
        /// never appears and throws when the formatted path is blank.
        /// </summary>
        private bool WaitForLocationConfig(ref string locationConfigPath)
        {
            // The pattern's first placeholder receives BoxNo, so each box has its own
            // configuration file.
            locationConfigPath = string.Format(NorteTorSettings.Instance.LocationConfigPath, BoxNo);

            if (string.IsNullOrWhiteSpace(locationConfigPath))
            {
                throw new Exception($"{GetName()}: invalid location configuration path. Check vending machines configuration.");
            }

            int timeout = 60;

            var repeat = timeout;
            while (repeat-- > 0)
            {
                if (File.Exists(locationConfigPath))
                {
                    return true;
                }

                Thread.Sleep(1 * 1000);
            }

            return false;
        }

        /// <summary>
        /// Every operation event goes through here, so the parameters always come from
        /// GetEventParams. A null location gives empty parameters for batch-level events such as
        /// PickAccepted and DoorOpened.
        /// </summary>
        private void ProcessOperationResult(PickItemLocation itemLocation, EventType eventType, int? realQuantity = null)
        {
            base.FireEvent(eventType, GetEventParams(itemLocation, realQuantity));
        }

        /// <summary>
        /// Sends a high-severity user-interface message made of resource tokens, addressed with the
        /// same parameters as an operation event.
        /// </summary>
        private void SendCustomEvent(PickItemLocation itemLocation, string[] token, Tuple<string, string>[] data)
        {
            base.FireCustomEvent(
                GetEventParams(itemLocation, null),
                token,
                CustomVendingMessageType.UserInterface,
                CustomVendingMessageSeverity.High,
                data);
        }

        /// <summary>
        /// LocationId fills both Location and LocationId, while the location string goes into
        /// HardwareAddress. A null location gives null fields and a quantity of 0.
        /// </summary>
        private EventParams GetEventParams(PickItemLocation itemLocation, int? realQuantity)
        {
            return new EventParams
            {
                Location = itemLocation?.LocationId,
                LocationId = itemLocation?.LocationId,
                ItemId = itemLocation?.ItemId,
                LocationRule = itemLocation?.LocationRule,
                HardwareAddress = itemLocation?.Location,
                Quantity = itemLocation == null ? 0 : itemLocation.Quantity,
                RealQuantity = realQuantity,
            };
        }

        /// <summary>
        /// Raised from the message handler outside _syncRoot. Messages that pass the handler's
        /// filter become reader events, with the raw data placed in both Location and
        /// HardwareAddress.
        /// </summary>
        private void messageHandler_MessageReceived(object sender, CopyDataEventArgs e)
        {
            // Only the first four characters at most are logged, so a message shorter than four
            // characters does not break the Substring call.
            VendingMachinesEventSource.Log.Info($"{GetName()}: external accessories event with data '{e.Data.Substring(0, e.Data.Length < 4 ? e.Data.Length : 4) }...'");

            if (!MessageHandler.IsMessageForProcessing(e.Data))
            {
                return;
            }

            base.FireEvent(MessageHandler.GetReaderEvent(e), new EventParams
            {
                Location = e.Data,
                HardwareAddress = e.Data,
            });
        }

        #region IDispose implementation

        /// <summary>
        /// Only the current connection is closed. Every operation already disposes its own
        /// connection in its finally block.
        /// </summary>
        public override void Dispose()
        {
            TCPDispose();
        }

        #endregion

        #region TCP/IP methods

        /// <summary>
        /// Makes TCP/IP connect
        /// </summary>
        /// <returns></returns>
        private bool TCPConnect()
        {
            // An empty address means OnInitialize has not succeeded; callers that get false skip
            // their device work.
            if (string.IsNullOrWhiteSpace(IPAddress))
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: IP address is not set. Check initialization flow.");
                return false;
            }

            // A new agent is created on every call and replaces the field. Pairing each call with
            // TCPDispose in a finally block keeps at most one agent open at a time.
            _tcp = new TCPAgent(_commandBuilder);
            return _tcp.Connect(IPAddress, TCPPortNo);
        }

        /// <summary>
        /// Makes TCP/IP disconnect
        /// </summary>
        private void TCPDispose()
        {
            // Nulling the field makes repeated calls harmless, which matters because Dispose and
            // the finally blocks can both reach here.
            if (_tcp != null)
            {
                _tcp.Dispose();
                _tcp = null;
            }
        }
        #endregion

        /// <summary>
        /// Used as the prefix of every log line and error description, so messages from several
        /// boxes can be told apart by box number and description.
        /// </summary>
        protected override string GetName()
        {
            return $"{nameof(NorteTorAdapter)} ({ BoxNo }) [{ Description() }]";
        }
    }
}
