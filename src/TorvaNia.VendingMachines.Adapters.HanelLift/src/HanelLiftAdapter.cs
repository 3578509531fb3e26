/*
 * Drives a lift-type storage machine over a TCP control socket. It brings a requested shelf (tray)
 * to an access point, shows item texts there, waits for the operator to confirm or cancel, and
 * stores the shelf again on finish. Every exchange with the machine runs under the lock that
 * ControlSocketHandler returns for the machine's socket, and calls that start a new exchange first
 * call CancelAnyWaitForResponse. Lock and cancel requests queue LOCATION_LOCKED and cancel the
 * shared token sources, so a running OpenLocation or Finish ends early. OnInitialize must run
 * first, because it creates and configures _machine, which every other method uses.
 */
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using TorvaNia.VendingMachines.Adapters.HanelLift.ControlSocket;
using TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TorvaNia.VendingMachines.Adapters.HanelLift
{
    /// <summary>
    /// Adapter state is per instance. Operations and lock/cancel requests can overlap, so they
    /// coordinate through the token-source fields and _currentLocationOperation rather than through
    /// return values.
    /// </summary>
    public class HanelLiftAdapter : AdapterBase
    {
        #region Private fields

        /// <summary>
        /// Created once, on the first OnInitialize call. Later initializations reuse it and only
        /// reassign its address, port, access point and lift number.
        /// </summary>
        private HanelLift _machine;
        /// <summary>
        /// Token source of the newest OpenLocation call. SetCancelRequired cancels it, and Finish
        /// reads its cancellation state to decide whether to skip storing a shelf that is still
        /// busy.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Token source for the StoreShelf request in Finish. It is replaced on each store and
        /// cancelled by SetCancelRequired.
        /// </summary>
        private CancellationTokenSource _finishTokenSource;
        /// <summary>
        /// Set while OpenLocation has a shelf request in progress and reset to null on each of its
        /// later exits. A second OpenLocation uses it to detect a repeat request for the same
        /// shelf. Finish uses its Reason to suppress FINISH_COMPLETED for inventory work.
        /// </summary>
        private LocationOperation _currentLocationOperation = null;
        private TelegramResponseStatus _lastStatus = new TelegramResponseStatus();
        /// <summary>
        /// Shelf numbers decoded from the last error-free status. It stays null until such a status
        /// arrives, and DeviceAttentionAction then cannot report a missing tray.
        /// </summary>
        private short[] _availableShelves = null;
        /// <summary>
        /// Keeps ShowModule from fetching the same column twice at once.
        /// </summary>
        private FetchModuleCounter _fetchCounter = new FetchModuleCounter();

        /// <summary>
        /// Default port. OnInitialize replaces it when the configured address carries its own port.
        /// </summary>
        private int TCPPortNo = 2200;

        #endregion Private fields

        #region Properties

        /// <summary>
        /// Raw configured address, port included. IsInitialized compares it with new settings to
        /// notice any address change.
        /// </summary>
        private String ipAddressWithPort;

        private String IPAddress { get; set; }

        #endregion Properties

        #region Base overrides

        /// <summary>
        /// Rejects a blank or invalid address before touching the machine. It configures the
        /// connection and then reads one status without waiting for device initialization. A device
        /// whose status reports an error is brought up in the background while this method already
        /// returns true. An Unknown status fails initialization, and any other status clears the
        /// display and succeeds.
        /// </summary>
        protected override bool OnInitialize(InitializeSettings settings)
        {
            base.OnInitialize(settings);
            if (string.IsNullOrWhiteSpace(settings.IPAddress) || !NetHelper.IsIPAddressValid(settings.IPAddress))
            {
                ErrorDescription = GetName() + ": IP address '" + settings.IPAddress + "' is invalid";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }

            ipAddressWithPort = settings.IPAddress;
            IPAddress = NetHelper.GetIPAddress(settings.IPAddress);
            // Example: an address with ":2300" yields port 2300. When GetPortNo returns null, the
            // port falls back to 2200.
            TCPPortNo = NetHelper.GetPortNo(settings.IPAddress) ?? 2200;

            if (_machine == null)
            {
                _machine = new HanelLift();
            }

            _machine.IPAddress = IPAddress;
            _machine.PortNo = TCPPortNo;
            _machine.AccessPointNo = settings.BoxNumber;
            _machine.LiftNo = settings.SerialNo;
            _machine.RegisterEventHandler();

            var statusResponse = GetStatus(false);
            if (statusResponse.Status?.Error ?? false)
            {
                // The task is not awaited, so callers see a successful initialization before the
                // device is actually ready.
                Task.Run(() =>
                {
                    VendingMachinesEventSource.Log.Info("Offloaded device initialization started");

                    TelegramResponseStatus status = null;
                    // The socket lock is held for the whole polling loop, so other operations on
                    // this socket wait until initialization finishes.
                    lock (ControlSocketHandler.Instance.RetrieveLock(_machine.SocketId))
                    {
                        // The loop stops either on an error-free status, which also clears the
                        // display, or on an error status that has a non-null Status. It keeps
                        // polling only while errors come back without any Status.
                        do
                        {
                            status = GetStatus();
                            if (!status.Error)
                            {
                                _machine.ClearDisplay();
                                break;
                            }
                        }
                        while (status.Status == null);
                    }

                    VendingMachinesEventSource.Log.Info($"{GetName()} was initialized (lift number {_machine.LiftNo}){Environment.NewLine}{status}");
                });
                VendingMachinesEventSource.Log.Info(GetName() + " initialization posponed (lift number " + _machine.LiftNo + ")");
                return true;
            }

            // Reached only when the Status-level error check did not hand work to the background
            // task.
            if (statusResponse.Unknown)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()} initialization error (lift number {_machine.LiftNo}): {statusResponse}");
                return false;
            }

            _machine.ClearDisplay();
            VendingMachinesEventSource.Log.Info($"{GetName()} was initialized (lift number {_machine.LiftNo}){Environment.NewLine}{statusResponse}");

            return true;
        }

        /// <summary>
        /// Reports false when the adapter has no address yet, when a non-blank configured address
        /// differs from the stored one, or when the lift or access point number changed. Only then
        /// does it defer to the base check.
        /// </summary>
        public override bool IsInitialized(InitializeSettings settings)
        {
            if (string.IsNullOrWhiteSpace(IPAddress))
                return false;

            if (!string.IsNullOrWhiteSpace(settings.IPAddress) && ipAddressWithPort != settings.IPAddress)
                return false;

            if ((_machine == null) || (_machine.LiftNo != settings.SerialNo) || (_machine.AccessPointNo != settings.BoxNumber))
                return false;

            return base.IsInitialized(settings);
        }

        /// <summary>
        /// Stores the status in _lastStatus. On success it rebuilds _availableShelves from
        /// ShelfTableEncoded: each character is read as a hex digit whose four bits, lowest first,
        /// flag consecutive shelves counted from 1. Example: "3A" gives '3' = 0011, so shelves 1
        /// and 2, and 'A' = 1010, so shelves 6 and 8, hence [1, 2, 6, 8]. A non-hex character makes
        /// Convert.ToInt32 throw FormatException. An error status leaves the previous shelf list in
        /// place.
        /// </summary>
        private TelegramResponseStatus GetStatus(bool waitForInitialization = true, CancellationToken token = default(CancellationToken))
        {
            lock (ControlSocketHandler.Instance.RetrieveLock(_machine.SocketId))
            {
                _lastStatus = _machine.GetStatus(waitForInitialization, token);
                if (!_lastStatus.Error)
                {
                    short shelf = 1;
                    var list = new List<short>();
                    var table = _lastStatus.ShelfTableEncoded;
                    for (int i = 0; i < table.Length; i++)
                    {
                        var data = Convert.ToInt32(table[i].ToString(), 16);
                        for (int bit = 0; bit < 4; bit++)
                        {
                            if ((data & 1) == 1)
                            {
                                list.Add(shelf);
                            }

                            data >>= 1;
                            shelf++;
                        }
                    }
                    _availableShelves = list.ToArray();
                }
            }
            return _lastStatus;
        }

        /// <summary>
        /// After the base checks, several pick locations are allowed only if they all share one
        /// HardwareAddress. Example: two locations on the same module pass, while locations on two
        /// modules throw.
        /// </summary>
        private void ValidatePickLocations(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, true, true, GetName());
            if (operationSettings.PickLocations.Count() > 1)
            {
                if (operationSettings.PickLocations.Select(x => x.HardwareAddress).Distinct().Count() > 1)
                {
                    throw new Exception(GetName() + ": pick from more locations is allowed for one module only (" + string.Join(",", operationSettings.PickLocations.Select(x => x.Location)) + ").");
                }
            }
        }

        /// <summary>
        /// Only OPEN, LOCK, CANCELPICK and SHOWLOCATION need validated locations and a prepared
        /// event. FINISH stores the shelf only when Reason equals "dispose" in any letter case. An
        /// unknown operation type throws ArgumentNullException.
        /// </summary>
        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            MachineEventParams @event = null;
            if ((operationType == OperationType.OPEN) || (operationType == OperationType.LOCK)
                || (operationType == OperationType.CANCELPICK) || (operationType == OperationType.SHOWLOCATION))
            {
                ValidatePickLocations(operationSettings);
                @event = GetEvent(operationSettings);
            }

            switch (operationType)
            {
                case OperationType.LOCK: return LockLocation(@event);
                case OperationType.OPEN: return OpenLocation(@event);
                case OperationType.CANCELPICK: return CancelPickMany(@event);
                case OperationType.SHOWLOCATION: return ShowLocation(@event);
                case OperationType.FINISH: return Finish(new MachineEventParams() { TransactionId = operationSettings.TransactionId }, operationSettings.ColumnId, operationSettings.Reason?.ToLower() == "dispose");                
                case OperationType.SHOWMODULE: return ShowModule(operationSettings.ColumnId, operationSettings.TransactionId);
                default: throw new ArgumentNullException(GetName() + ": Not implemented operation operationType");
            }
        }

        /// <summary>
        /// Blocks until the shelf arrives, the operator confirms or cancels, or the token is
        /// cancelled. A cancelled run still returns true after firing the next queued event or
        /// LOCATION_LOCKED; false means only an error status before the shelf request.
        /// </summary>
        private bool OpenLocation(MachineEventParams @event)
        {
            if(_tokenSource?.IsCancellationRequested != true)
            {
                // A repeat request for the shelf already being served resends the shelf request
                // with the new event's texts under the current token source. It then returns true
                // at once and does not start a second wait.
                if((_currentLocationOperation?.Location != null) && (_currentLocationOperation.Location.Shelf == @event.PickLocations.First().Shelf))
                {
                    //new request for the same location
                    var item = @event.PickLocations.First();
                    FireEvent(EventType.LOCATION_OPENING, @event);
                    _machine.CancelAnyWaitForResponse();

                    lock (ControlSocketHandler.Instance.RetrieveLock(_machine.SocketId))
                    {
                        var response = GetShelfByPickLocation(item, @event, _tokenSource);
                    }

                    return true;
                }
            }

            // A request for a different shelf while one is open sets IsConfirmed before cancelling
            // any wait.
            if((_currentLocationOperation?.Location != null) && (_currentLocationOperation.Location.Shelf != @event.PickLocations.First().Shelf))
            {
                _machine.IsConfirmed = true;
            }
            _machine.CancelAnyWaitForResponse();
            CancellationTokenSource token;
            TelegramResponse shelfResponse;
            lock (ControlSocketHandler.Instance.RetrieveLock(_machine.SocketId))
            {

                VendingMachinesEventSource.Log.Info(GetName()
                + ": open location " + @event.Location
                + " for item '" + @event.ItemId + "':'" + @event.ItemIdentification + "'");

                // The local variable keeps this call's source, so the checks after the lock is
                // released still test this request even if a later call has replaced the field.
                _tokenSource?.Dispose();
                _tokenSource = new CancellationTokenSource();
                token = _tokenSource;
                
                var status = GetStatus(true, token.Token);
                // While the machine is still processing a macro, its last prompt is reported and
                // the call waits for any response before reading the status again. Cancellation
                // during that wait ends the call early.
                if(status.Status?.MacroIsStillBeingProcessed ?? false)
                {
                    FireMachineLastEvent(@event);
                    _machine.WaitForAnyResponse(token: token.Token);

                    if (token.IsCancellationRequested)
                    {
                        FireNextEventOrLocationLocked(@event);
                        _currentLocationOperation = null;
                        return true;
                    }
                    status = GetStatus(true, token.Token);
                }

                if (status.Error)
                {
                    SetInvalidStatusResult(status, "OpenLocationFailed");
                    return false;
                }

                if (token.IsCancellationRequested)
                {
                    FireNextEventOrLocationLocked(@event);
                    _currentLocationOperation = null;
                    return true;
                }
                // The operation is recorded before the shelf request is sent, so a concurrent
                // OpenLocation for the same shelf can detect it.
                _currentLocationOperation = new LocationOperation()
                {
                    Reason = @event.Reason,
                    Location = @event.PickLocations.First()
                };

                shelfResponse = GetShelfByPickLocation(_currentLocationOperation.Location, @event, _tokenSource);
            }
            // Cancellation is checked again after each blocking step, because SetCancelRequired
            // can run at any moment from another call.
            if (token.IsCancellationRequested)
            {
                FireNextEventOrLocationLocked(@event);
                _currentLocationOperation = null;
                return true;
            }

            // An interrupted macro is reported straight as LOCATION_LOCKED, without trying queued
            // events first.
            if (shelfResponse?.MacroExecutionInterrupted == true)
            {
                FireEvent(EventType.LOCATION_LOCKED, @event);
                _currentLocationOperation = null;
                return true;
            }

            FireEvent(EventType.LOCATION_OPENING, @event);

            if (token.IsCancellationRequested)
            {
                FireNextEventOrLocationLocked(@event);
                _currentLocationOperation = null;
                return true;
            }
            // The wait runs outside the socket lock. ProcessResult fires events only when the
            // result is Canceled.
            var result = _machine.WaitForConfirmOrCancel(token);
            ProcessResult(result, @event);
            
            _currentLocationOperation = null;

            return true;
        }

        /// <summary>
        /// With several inventory locations, only the shelf number is sent. Otherwise three display
        /// lines and the shelf geometry go with it. Show, Inventory and Adjustment display
        /// "Inventory" plus the item identification. Any other reason, such as "Pick" with quantity
        /// 3, displays "Pick", the identification and "Quantity: 3". Every device telegram passes
        /// through CancellingDeviceAttentionAction, which may cancel tokenSource. A null
        /// tokenSource gives a request that cannot be cancelled.
        /// </summary>
        private TelegramResponse GetShelfByPickLocation(PickLocation location, MachineEventParams @event, CancellationTokenSource tokenSource = null)
        {
            if (PreventVisualization(@event))
            {
                return _machine.GetShelf(location.Shelf,
                    additionalTelegramAction: x => CancellingDeviceAttentionAction(location.Shelf, x, @event, tokenSource),
                    token: tokenSource?.Token ?? CancellationToken.None).Response;
            }

            string message1 = null, message2 = null, message3 = null;
            switch (@event.Reason)
            {
                case "Show":
                case "Inventory":
                case "Adjustment":
                    message1 = "Inventory";
                    message2 = @event.ItemIdentification;
                    break;

                default:
                    message1 = @event.Reason;
                    message2 = @event.ItemIdentification;
                    message3 = $"Quantity: {location.Quantity}";
                    break;
            }

            var specs = HanelShelfLocation.From(location);
            return _machine.GetShelf(location.Shelf, specs.ShelfWidth, specs.ShelfDepth, specs.X, specs.Y, specs.Width, specs.Depth,
                message1, message2, message3,
                additionalTelegramAction: x => CancellingDeviceAttentionAction(location.Shelf, x, @event, tokenSource),
                mid_x: (short)location.XMid, mid_y: (short)location.YMid,
                token: tokenSource?.Token ?? CancellationToken.None).Response;
        }

        /// <summary>
        /// Cancels the request's token source when the shelf does not exist, so the request ends
        /// instead of waiting for a tray that cannot come. String.Equals also accepts a null
        /// result.
        /// </summary>
        private void CancellingDeviceAttentionAction(short shelfNo, TelegramInfo info, EventParams @event, CancellationTokenSource tokenSource)
        {
            if (String.Equals(DeviceAttentionAction(shelfNo, info, @event), ResourceTokens.TrayDoesNotExist)) 
            {
                tokenSource?.Cancel();
            }
        }

        /// <summary>
        /// Logs every telegram and maps it to an operator message token, returning null when no
        /// message was fired. Prompts are checked before lift runs, so a telegram showing both
        /// yields DeviceNeedsAttention. An error prompt with code 5 for a shelf missing from
        /// _availableShelves becomes an error popup, TrayDoesNotExist, carrying the shelf number as
        /// NUMBER.
        /// </summary>
        private string DeviceAttentionAction(short shelfNo, TelegramInfo info, EventParams @event)
        {
            VendingMachinesEventSource.Log.Info(info.ToString());
            if (info.IsPromptDisplayed)
            {
                if (info.ErrorPromptDisplayed)
                {
                    if (info.ErrorCode == 5)
                    {
                        // When no shelf list has been decoded yet, the comparison yields null
                        // rather than false, so the case falls through to DeviceNeedsAttention.
                        if (_availableShelves?.Contains(shelfNo) == false)
                        {
                            var notAvailableEventToken = ResourceTokens.TrayDoesNotExist;
                            FireCustomEvent(@event, notAvailableEventToken,
                                CustomVendingMessageSeverity.ERROR, CustomVendingMessageType.POPUP,
                                new Tuple<string, string>[]
                                {
                                    new Tuple<string, string>("NUMBER", shelfNo.ToString())
                                });
                            return notAvailableEventToken;
                        }
                    }
                }

                var eventToken = ResourceTokens.DeviceNeedsAttention;
                FireCustomEvent(@event, eventToken);
                return eventToken;
            }

            if (info.LiftRunIsStarted)
            {
                var eventToken = ResourceTokens.FetchingTray;
                FireLiftRunStartedEvent(@event, eventToken);
                return eventToken;
            }

            return null;
        }

        /// <summary>
        /// Repeats an open prompt to the caller before it waits on a busy machine, since that
        /// prompt may be what blocks the macro.
        /// </summary>
        private void FireMachineLastEvent(EventParams @event)
        {
            if (_machine.GetLastEvent()?.IsPromptDisplayed ?? false)
            {
                string eventToken = ResourceTokens.DeviceNeedsAttention;
                FireCustomEvent(@event, eventToken);
            }
        }

        private void FireLiftRunStartedEvent(EventParams @event, string eventToken)
        {
            FireEvent(EventType.FETCHING, @event);
            FireCustomEvent(@event, eventToken);
        }

        /// <summary>
        /// The base FireNextEvent is tried first. LOCATION_LOCKED is fired here only when it
        /// returns false.
        /// </summary>
        private void FireNextEventOrLocationLocked(EventParams @event)
        {
            if (!FireNextEvent())
            {
                FireEvent(EventType.LOCATION_LOCKED, @event);
            }
        }

        private void ProcessResult(ManipulationResultType resultType, MachineEventParams @event)
        {
            switch (resultType)
            {
                case ManipulationResultType.Canceled:
                    FireNextEventOrLocationLocked(@event);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// FINISH_COMPLETED is suppressed when the current location operation is inventory or
        /// adjustment. Without dispose, the shelf stays where it is and only the notification is
        /// sent. With dispose, the status is read after any running macro ends, and a shelf found
        /// in the access point is stored. Returns false only when no Status can be read.
        /// </summary>
        protected bool Finish(MachineEventParams @event, string columnId, bool dispose)
        {
            KeyValuePair<EventType, EventParams> eventData = default(KeyValuePair<EventType, EventParams>);
            var finishCompletedNotified = false;

            // A null current operation counts as non-inventory, so the notification is sent.
            var sendFinishNotification = _currentLocationOperation == null 
                || !IsInventory(_currentLocationOperation.Reason);

            _machine.IsConfirmed = true;
            if (dispose)
            {
                _machine.CancelAnyWaitForResponse();
                lock (ControlSocketHandler.Instance.RetrieveLock(_machine.SocketId))
                {
                    TelegramResponseStatus status = GetStatus();
                    if(status.Status==null)
                    {
                        if(sendFinishNotification)
                        {
                            FireEvent(EventType.FINISH_COMPLETED, new EventParams());
                        }

                        SetInvalidStatusResult(status, "UnexpectedMachineState");

                        return false;
                    }

                    if (status.Status?.MacroIsStillBeingProcessed ?? false)
                    {
                        var lastEvent = _machine.GetLastEvent();
                        // A cancelled open operation whose prompt is still shown is left as it is:
                        // the method returns true without waiting and without storing the shelf.
                        if ((_tokenSource != null) && (_tokenSource.IsCancellationRequested) && (lastEvent?.IsPromptDisplayed == true))
                        {
                            if(sendFinishNotification)
                            {
                                FireEvent(EventType.FINISH_COMPLETED, new EventParams());
                            }
                           
                            return true;
                        }
                        else
                        {
                            FireMachineLastEvent(@event);
                            _machine.WaitForAnyResponse();
                        }

                        status = GetStatus();
                    }

                    if (status.Status == null)
                    {
                        if (sendFinishNotification)
                        {
                            FireEvent(EventType.FINISH_COMPLETED, new EventParams());
                        }

                        SetInvalidStatusResult(status, "UnexpectedMachineState");

                        return false;
                    }

                    // With no shelf in the access point there is nothing to store, so only the
                    // notification is sent.
                    if (!status.IsShelfInAccessPoint)
                    {
                        if (sendFinishNotification)
                        {
                            FireEvent(EventType.FINISH_COMPLETED, new EventParams());
                        }
                    }
                    else
                    {
                        _finishTokenSource?.Dispose();
                        _finishTokenSource = new System.Threading.CancellationTokenSource();
                        finishCompletedNotified = false;

                        // The callback reacts to store telegrams. A start-lift-run prompt fires
                        // REMOVE_TRAY_COMPLETED with an info message, and a started lift run fires
                        // FINISH_COMPLETED and records that it did.
                        var response = _machine.StoreShelf(ti =>
                        {
                            if (sendFinishNotification)
                            {
                                if (ti.StartLiftRunPromptDisplayed)
                                {
                                    FireEvent(EventType.REMOVE_TRAY_COMPLETED, new EventParams());
                                    FireCustomEvent(@event, ResourceTokens.DeviceNeedsAttention, CustomVendingMessageSeverity.INFO);
                                }
                                else
                                    if (ti.LiftRunIsStarted)
                                {
                                    finishCompletedNotified = true;
                                    FireEvent(EventType.FINISH_COMPLETED, new EventParams());
                                }
                            }
                        }, _finishTokenSource.Token);
                        // Cancelled by SetCancelRequired during the store. FINISH_COMPLETED is
                        // still sent unless the callback already sent it.
                        if (_finishTokenSource.IsCancellationRequested)
                        {
                            GetEvent(out eventData);
                            if((!finishCompletedNotified) && (sendFinishNotification))
                            {
                                FireEvent(EventType.FINISH_COMPLETED, new EventParams());
                            }
                            return true;
                        }
                        else
                        {
                            // When the store was not cancelled but returned no response, no
                            // FINISH_COMPLETED is sent from here.
                            if((response.Response != null) && (!finishCompletedNotified) && (sendFinishNotification))
                            {
                                FireEvent(EventType.FINISH_COMPLETED, new EventParams());
                            }
                        }
                    }
                }
            }
            else
            {
                if(sendFinishNotification)
                {
                    FireEvent(EventType.FINISH_COMPLETED, new EventParams());
                }
            }

            return true;
        }

        /// <summary>
        /// Same validation as PerformOperation, then the same blocking open flow.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);
            return OpenLocation(GetEvent(operationSettings));
        }

        /// <summary>
        /// columnName must hold exactly three ';'-separated values that each parse as short: lift,
        /// access point, shelf. Empty entries are dropped, so "1;;2;15" still counts as three and
        /// fetches shelf 15. Parse failures throw. A column already being fetched returns true
        /// without any event. Otherwise MODULE_FETCHED is fired once, both on the error path and on
        /// success.
        /// </summary>
        private bool ShowModule(string columnName, string transactionId)
        {
            var liftNumbers = columnName?.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if ((liftNumbers == null) || (liftNumbers.Length != 3))
            {
                throw new Exception(GetName() + ": invalid parameter '" + columnName + "' for ShowModule operation.");
            }
            
            if (!short.TryParse(liftNumbers[0],out short liftNo))
            {
                throw new Exception(GetName() + ": invalid lift number '" + liftNumbers[0] + "' for ShowModule operation");
            }

            if (!short.TryParse(liftNumbers[1], out short accespointNo))
            {
                throw new Exception(GetName() + ": invalid access point number '" + liftNumbers[1] + "' for ShowModule operation");
            }

            if (!short.TryParse(liftNumbers[2], out short shelfNo))
            {
                throw new Exception(GetName() + ": invalid shelf number '" + liftNumbers[2] + "' for ShowModule operation");
            }

            if(!_fetchCounter.Acquire(columnName, transactionId))
            {
                VendingMachinesEventSource.Log.Info(GetName() + ": column '" + columnName + "' is already fetching ...");
                return true;
            }

            var @event = new EventParams()
            {
                Location = columnName,
                TransactionId = transactionId
            };
            try
            {
                _machine.CancelAnyWaitForResponse();
                lock (ControlSocketHandler.Instance.RetrieveLock(_machine.SocketId))
                {
                    VendingMachinesEventSource.Log.Info($"{GetName()}: fetching shelf '{shelfNo}'");

                    var status = GetStatus();
                    // Unlike OpenLocation, this keeps waiting for as long as the machine reports a
                    // running macro.
                    while (status.Status?.MacroIsStillBeingProcessed ?? false)
                    {
                        FireMachineLastEvent(@event);
                        _machine.WaitForAnyResponse();
                        status = GetStatus();
                    }

                    if (status.Error)
                    {
                        ErrorToken = status.GetErrorToken() ?? "OpenLocationFailed";
                        ErrorDescription = GetName() + ": error - " + status.GetErrorMessage();
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: Invalid status code '{status}'");
                        FireEvent(EventType.MODULE_FETCHED, @event);
                        return false;
                    }

                    // A shelf already standing in the access point is not requested again.
                    if (shelfNo != status.ShelfInAccessPoint)
                    {
                        // The source exists only so that a missing tray can cancel this one
                        // request.
                        var cts = new CancellationTokenSource();
                        _machine.GetShelf(
                            shelfNo, 
                            additionalTelegramAction:x => CancellingDeviceAttentionAction(shelfNo, x, @event, cts),
                            token:cts.Token);
                    }
                }
            }
            finally
            {
                // The transaction id that Release returns replaces the event's id for the final
                // MODULE_FETCHED. The earlier error-path event still carries the original id.
                @event.TransactionId = _fetchCounter.Release(columnName, transactionId);
            }

            FireEvent(EventType.MODULE_FETCHED, @event);
            return true;
        }

        /// <summary>
        /// Prefers the error token derived from the status and falls back to the given default.
        /// </summary>
        private void SetInvalidStatusResult(TelegramResponseStatus status, string defaultErrorToken = "UnexpectedMachineState")
        {
            ErrorToken = status.GetErrorToken() ?? defaultErrorToken;
            ErrorDescription = GetName() + ": error - " + status.GetErrorMessage();
            VendingMachinesEventSource.Log.Failure($"{GetName()}: " +
                                                   $"Invalid status code '{status}', " +
                                                   $"reason: {status.GetErrorMessage()}");
        }

        /// <summary>
        /// Only multi-location inventory or adjustment suppresses texts and geometry. A single
        /// location still shows them.
        /// </summary>
        private bool PreventVisualization(MachineEventParams @event)
        {
            return IsInventory(@event.Reason) && (@event.PickLocations.Length > 1);
        }

        /// <summary>
        /// Exact, case-sensitive match. "Show" is not included, although GetShelfByPickLocation
        /// displays it like an inventory.
        /// </summary>
        private bool IsInventory(string reason)
        {
            return reason == "Inventory" || reason == "Adjustment";
        }

        /// <summary>
        /// Wraps the single token in an array and forwards the arguments in the base method's
        /// order, which puts messageType before severity.
        /// </summary>
        private void FireCustomEvent(EventParams @event, string token, CustomVendingMessageSeverity severity = CustomVendingMessageSeverity.INFO, CustomVendingMessageType messageType = CustomVendingMessageType.MESSAGE, Tuple<string, string>[] data = null)
        {
            base.FireCustomEvent(@event, new string[] { token }, messageType, severity, data);
        }

        /// <summary>
        /// Refuses with ShowLocationFailed while a macro is running. Otherwise it sends the shelf
        /// request without any token source, so nothing can cancel it, and returns true whatever
        /// the response was.
        /// </summary>
        private bool ShowLocation(MachineEventParams @event)
        {
            var location = @event.PickLocations.First();
            _machine.CancelAnyWaitForResponse();
            lock (ControlSocketHandler.Instance.RetrieveLock(_machine.SocketId))
            {
                var status = GetStatus();
                if (status.Status?.MacroIsStillBeingProcessed ?? false)
                {
                    ErrorToken = status.GetErrorToken() ?? "ShowLocationFailed";
                    ErrorDescription = GetName() + ": error - " + status.GetErrorMessage();
                    return false;
                }

                GetShelfByPickLocation(location, @event);
                return true;
            }
        }

        /// <summary>
        /// Does not talk to the machine. It queues LOCATION_LOCKED and cancels both token sources,
        /// and returns true at once.
        /// </summary>
        private bool LockLocation(EventParams @event)
        {
            VendingMachinesEventSource.Log.Info(GetName() + ": Request for lock for '" + @event.HardwareAddress + "' (location: " + @event.Location);
            AddEvent(EventType.LOCATION_LOCKED, @event);
            SetCancelRequired();
            return true;
        }

        private bool CancelPickMany(EventParams @event)
        {
            VendingMachinesEventSource.Log.Info(GetName() + ": Request for Cancel PickMany (hwAddress: " + @event.HardwareAddress + ", location: " + @event.Location + ")");
            LockLocation(@event);
            return true;
        }

        public override void Dispose()
        {
            if (_machine != null)
            {
                _machine.Dispose();
            }

            if(_tokenSource != null)
            {
                _tokenSource.Dispose();
            }
        }

        /// <summary>
        /// Each Cancel is guarded on its own, so a failure such as ObjectDisposedException on the
        /// first source is logged and the second source is still cancelled.
        /// </summary>
        private void SetCancelRequired()
        {
            try
            {
                _tokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure(GetName() + ": " + ex.Message);
            }

            try
            {
                _finishTokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure(GetName() + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Scalar fields come from the first location. First throws on an empty list. PickLocations
        /// is rebuilt by parsing each location string together with its identification and
        /// quantity.
        /// </summary>
        private MachineEventParams GetEvent(PickOperationSettings operationSettings)
        {
            var pickLocation = operationSettings.PickLocations.First();
            return new MachineEventParams()
            {
                Location = pickLocation.Location,
                LocationId = pickLocation.LocationId,
                HardwareAddress = pickLocation.HardwareAddress,
                Quantity = pickLocation.Quantity,
                ItemId = pickLocation.ItemId,
                ItemIdentification = pickLocation.ItemIdentification,
                LocationRule = pickLocation.LocationRule,
                Reason = operationSettings.Reason,
                TransactionId = operationSettings.TransactionId,
                PickLocations = operationSettings.PickLocations.Select(x => PickLocation.Parse(x.Location, x.ItemIdentification, x.Quantity)).ToArray()
            };
        }

        /// <summary>
        /// Includes Description() so log lines and errors identify the specific machine instance.
        /// </summary>
        protected override string GetName()
        {
            return "HanelLiftAdapter [" + Description() + "]";
        }
        #endregion Base overrides
    }
}
