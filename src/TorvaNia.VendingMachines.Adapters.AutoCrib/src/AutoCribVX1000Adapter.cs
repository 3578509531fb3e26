/*
 * Drives a VX1000 carriage machine over TCP for the vending framework. Initialization parses the
 * address and port, creates the device and its door tracker once, and calibrates. PerformOperation
 * and PickMany route requests. A pick first cancels any earlier pick's token. Then, under _sync,
 * it checks the front door, fetches the location, raises the platter level by level and follows
 * the door opening and closing, firing events at each stage. Cancel operations cancel the shared
 * token so a waiting pick returns early, and their events report _latestItemId. RetrieveDoorStatus
 * also takes _sync, so it blocks until a running pick ends.
 */
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using TorvaNia.VendingMachines.Adapters.AutoCrib.Extensions;
using System;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class AutoCribVX1000Adapter : AdapterBase
    {
        /// <summary>
        /// Serializes device conversations: OpenLocation holds it for the whole pick, including the
        /// door waits, and RetrieveDoorStatus waits on it.
        /// </summary>
        private object _sync = new object();
        /// <summary>
        /// Default port, also used whenever the configured address carries no port.
        /// </summary>
        private int TCPPortNo = 10001;
        private AutoCribVX1000 _autoCrib;
        private AutoCribDoorStatusTracker _doorStatusTracker;
        /// <summary>
        /// Replaced at the start of every pick; cancel operations and each new pick cancel it so
        /// that the current pick's door waits return early.
        /// </summary>
        private System.Threading.CancellationTokenSource _tokenSource;
        /// <summary>
        /// Item of the pick in progress; cleared only when a pick runs to the end, so cancel events
        /// carry it while a pick is unfinished.
        /// </summary>
        private string _latestItemId;
        private string IPAddress;
        protected override bool OnInitialize(InitializeSettings settings)
        {
            base.OnInitialize(settings);
            if (string.IsNullOrWhiteSpace(settings.IPAddress) || !NetHelper.IsIPAddressValid(settings.IPAddress))
            {
                ErrorDescription = $"{GetName()}: IP address '{settings.IPAddress}' is invalid.";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }
            IPAddress = NetHelper.GetIPAddress(settings.IPAddress);
            TCPPortNo = NetHelper.GetPortNo(settings.IPAddress) ?? 10001;
            // The device and tracker are created only on the first initialization, so the door
            // event handler is subscribed once; re-initializing just retargets the address and
            // port.
            if (_autoCrib == null)
            {
                _autoCrib = new AutoCribVX1000();
                _doorStatusTracker = new AutoCribDoorStatusTracker(_autoCrib);
                _doorStatusTracker.DoorStatusChangedEvent += DoorStatusTracker_DoorStatusChangedEvent;
            }
            _autoCrib.IPAddress = IPAddress;
            _autoCrib.PortNo = TCPPortNo;
            // Initialization fails if calibration fails; Calibrate has already set ErrorToken and
            // ErrorDescription.
            if (!Calibrate())
            {
                return false;
            }
            VendingMachinesEventSource.Log.Info($"{GetName()} is initialized with '{IPAddress}' / Port:{TCPPortNo}");
            return true;
        }

        public override bool IsInitialized(InitializeSettings request)
        {
            // Reports not initialized before any successful address parse, or when the request
            // names an address whose host or port (default 10001) differs from the current one; a
            // request without an address accepts the current one.
            if (string.IsNullOrWhiteSpace(IPAddress) || (!string.IsNullOrWhiteSpace(request.IPAddress) && (IPAddress != NetHelper.GetIPAddress(request.IPAddress) || TCPPortNo != (NetHelper.GetPortNo(request.IPAddress) ?? 10001))))
            {
                return false;
            }
            return base.IsInitialized(request);
        }

        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            EventParams eventParams = null;
            // Only these three operations carry a location; the first pick location is the one
            // used to build the event parameters.
            if (operationType == OperationType.LockLocation || operationType == OperationType.SingleLocationPick || operationType == OperationType.CancelPickMany)
            {
                ValidatePickLocations(operationSettings, true, false, GetName());
                var picksByLocation = operationSettings.PickLocations.First();
                eventParams = new EventParams() { Location = picksByLocation.Location, LocationId = picksByLocation.LocationId, HardwareAddress = picksByLocation.HardwareAddress, Quantity = picksByLocation.Quantity, ItemId = picksByLocation.ItemId, LocationRule = picksByLocation.LocationRule, TransactionId = operationSettings.TransactionId };
            }
            switch (operationType)
            {
                case OperationType.LockLocation:
                    return LockLocation(eventParams);
                case OperationType.SingleLocationPick:
                    return OpenLocation(eventParams);
                case OperationType.CancelPickMany:
                    return CancelPickMany(eventParams);
                case OperationType.CancelShowColumn:
                    return CancelShowColumn();
                case OperationType.RetrieveDoorStatus:
                    return RetrieveDoorStatus();
                case OperationType.CancelOpenDoor:
                    return CancelOpenDoors();
                case OperationType.TrackDoorStatus:
                    TrackDoorStatus();
                    return true;
                case OperationType.CancelDoorStatusTracking:
                    CancelTrackDoorStatus();
                    return true;
                // Passes a null event and true to OnFinish, whose effect is defined in the base
                // class.
                case OperationType.ClearAllDoorContent:
                    return OnFinish(null, true);
                default:
                    throw new ArgumentNullException($"{GetName()}: Not implemented operation operationType");
            }
        }

        /// <summary>
        /// Handles only the first pick location, running it as a single-location open.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, true, false, GetName());
            var picksByLocation = operationSettings.PickLocations.First();
            var eventParams = new EventParams() { Location = picksByLocation.Location, LocationId = picksByLocation.LocationId, HardwareAddress = picksByLocation.HardwareAddress, Quantity = picksByLocation.Quantity, ItemId = picksByLocation.ItemId, LocationRule = picksByLocation.LocationRule, TransactionId = operationSettings.TransactionId };
            return OpenLocation(eventParams);
        }

        private bool OpenLocation(EventParams @event)
        {
            // Cancelling before taking the lock makes a pick already waiting on the door return,
            // so this one can acquire _sync.
            SetCancelRequired();
            lock (_sync)
            {
                try
                {
                    // Picks are refused while door tracking mode is active.
                    if (IsDoorTracking())
                    {
                        return false;
                    }
                    _tokenSource?.Dispose();
                    _tokenSource = new System.Threading.CancellationTokenSource();
                    _latestItemId = @event.ItemId;

                    // Location 'Front door' closing check
                    _autoCrib.RDS();
                    // If the front door is not reported closed, the user is asked to close it and
                    // the pick waits up to 60 for RDS-DC-OK; if the door is still open after the
                    // wait, the pick fails with DoorOpenedError.
                    if (!_autoCrib.Responses.CheckForCodes(new[] { "RDS-DC-OK" }))
                    {
                        FireCustomEvent(@event, ResourceTokens.CloseDoorToContinue);
                        bool isDoorOpenAfterTimedOut = true;
                        _autoCrib.WaitForDoorStatus("RDS-DC-OK", 60, _tokenSource.Token, ref isDoorOpenAfterTimedOut);
                        if (_tokenSource.IsCancellationRequested)
                        {
                            FireNextEvent();
                            return true;
                        }
                        if (isDoorOpenAfterTimedOut)
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: door is opened");
                            ErrorToken = "DoorOpenedError";
                            return false;
                        }
                        else
                        {
                            // Fires the custom event again with a null token once the door is
                            // closed.
                            FireCustomEvent(@event, null);
                        }
                    }

                    // First, move the carriage to the location
                    var (module, position, width, level, height) = VX1000Parser.ParseLocationAddress(@event.Location);
                    // Calibrates, then fetches; a failure leaves the error set by Calibrate or the
                    // fetch helper.
                    if (!ProcessFETWithCalibration(module, position, width))
                    {
                        return false;
                    }
                    if (_tokenSource.IsCancellationRequested)
                    {
                        FireEvent(EventType.OpenDoorFinished, @event);
                        FireNextEvent();
                        return true;
                    }

                    // Only after the carriage is in position, start raising the platter in 3.5" increments until it gets to the right level
                    _autoCrib.LON(level);
                    // Extra levels come from the location height. For example, height 315 gives
                    // 315 / 105 = 3, so LON is sent for level, level+1 and level+2. Height 105 or
                    // less sends only the first LON.
                    int numLevelsToTraverse = height / VX1000Parser.LocationHeight;
                    if (numLevelsToTraverse > 1)
                    {
                        for (int i = 1; i < numLevelsToTraverse; i++)
                        {
                            _autoCrib.LON(++level);
                        }
                    }
                    // OpenDoorFinished and the next event are fired before the door waits, so
                    // listeners learn the location is ready while the pick keeps waiting.
                    FireEvent(EventType.OpenDoorFinished, @event);
                    FireNextEvent();

                    // Location 'Front door' checker for business event 
                    var isDoorClosedAfterTimedOut = false;
                    _autoCrib.WaitForDoorStatus("RDS-DO-OK", 60, _tokenSource.Token, ref isDoorClosedAfterTimedOut);
                    if (_tokenSource.IsCancellationRequested)
                    {
                        FireNextEvent();
                        _autoCrib.LOF();
                        return true;
                    }

                    // When WaitForDoorStatus leaves the flag false, the open was not seen, and the
                    // pick returns false without sending LOF or firing door events.
                    if (!isDoorClosedAfterTimedOut)
                    {
                        VendingMachinesEventSource.Log.Info($"{GetName()}: Door was not opened during OpenLocation");
                        return false;
                    }
                    VendingMachinesEventSource.Log.Info($"{GetName()}: Door is opened");
                    FireEvent(EventType.DoorOpened, @event);

                    isDoorClosedAfterTimedOut = true;
                    // Waits up to 120 for closing; a timeout is only logged, and DoorClosed is
                    // still fired.
                    _autoCrib.WaitForDoorStatus("RDS-DC-OK", 120, _tokenSource.Token, ref isDoorClosedAfterTimedOut);
                    if (_tokenSource.IsCancellationRequested)
                    {
                        FireNextEvent();
                        _autoCrib.LOF();
                        return true;
                    }
                    if (isDoorClosedAfterTimedOut)
                    {
                        VendingMachinesEventSource.Log.Info($"{GetName()}: Door was not closed after OpenLocation");
                    }
                    FireEvent(EventType.DoorClosed, @event);

                    _autoCrib.LOF();
                    // Clearing only here means cancel events sent after a completed pick report no
                    // item.
                    _latestItemId = null; // the latest item is removed.
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception ends the pick with OpenLocationFailed; the lock is released as
                    // the method returns.
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: {ex}");
                    ErrorToken = "OpenLocationFailed";
                    ErrorDescription = $"Error when opening {GetName()} location '{@event?.Location}': {ex.Message}";
                    return false;
                }
            }
        }

        private bool ProcessFETWithCalibration(int module, int position, int width)
        {
            if (!Calibrate())
            {
                return false;
            }
            // Passes the FET call and Calibrate to TryFETAction together, so the helper decides
            // the result and can call Calibrate.
            return AutoCribCommands.TryFETAction(() => _autoCrib.FET(module, position, width), Calibrate, GetName());
        }

        private bool Calibrate()
        {
            // Exceptions from the device are turned into a failed calibration carrying the
            // exception message, so callers only see a bool.
            var (isFalseCalibration, errorMessage) = (false, (string)null);
            try
            {
                (isFalseCalibration, errorMessage) = _autoCrib.Calibrate();
            }
            catch (Exception ex)
            {
                (isFalseCalibration, errorMessage) = (true, ex.Message);
            }

            if (isFalseCalibration)
            {
                // Saves the device responses under the label calibrate before the failure is
                // reported.
                _autoCrib.DumpResponses("calibrate");
                VendingMachinesEventSource.Log.Failure($"{GetName()}: {errorMessage}");
                ErrorToken = "AutocribCalibrationError";
                ErrorDescription = $"Error when {GetName()} calibration: {errorMessage}";
                return false;
            }
            VendingMachinesEventSource.Log.Info($"{GetName()}: Calibration successfuly completed");
            return true;
        }

        private bool RetrieveDoorStatus()
        {
            lock (_sync)
            {
                _autoCrib.RDS();
                // Only an RDS-DO-OK reply counts as open; any other reply, including none, is
                // reported as closed.
                var isOpened = _autoCrib.Responses.CheckForCodes("RDS-DO-OK");
                FireEvent(isOpened ? EventType.DoorStatusOpened : EventType.DoorStatusClosed, new EventParams());
                return true;
            }
        }

        private bool LockLocation(EventParams @event)
        {
            // Queued with AddEvent rather than fired at once (postponeFireEvent is true), after
            // the pick in progress has been cancelled.
            ProcessCancelOperation(EventType.LockLocationFinished, @event.Location, @event.LocationId, @event.LocationRule, "LockLocation", $"Request for lock for '{@event.HardwareAddress}' (location: {@event.Location}", true);
            return true;
        }

        private bool CancelPickMany(EventParams @event)
        {
            VendingMachinesEventSource.Log.Info($"{GetName()}: Request for Cancel PickMany (hwAddress: {@event.HardwareAddress}, location: {@event.Location})");
            LockLocation(@event);
            return true;
        }

        private bool CancelShowColumn()
        {
            ProcessCancelOperation(EventType.CancelOpenDoorFinished, null, null, null, "ShowColumn", $"Request for Cancel ShowColumn", false);
            return true;
        }

        private bool CancelOpenDoors()
        {
            ProcessCancelOperation(EventType.CancelOpenDoorFinished, null, null, null, "OpenDoor", $"Request for Cancel OpenDoors", false);
            return true;
        }

        private void ProcessCancelOperation(EventType eventType, string location, string locationId, string locationRule, string name, string message, bool postponeFireEvent = false)
        {
            VendingMachinesEventSource.Log.Info($"{GetName()}: {message}");
            // Cancelling here releases a pick waiting in WaitForDoorStatus, which then returns
            // true from its cancellation branch.
            SetCancelRequired();
            if (postponeFireEvent)
            {
                AddEvent(eventType, new EventParams() { Location = location, EventContext = name, ItemId = _latestItemId, LocationId = locationId, LocationRule = locationRule });
            }
            else
            {
                FireEvent(eventType, new EventParams() { Location = location, EventContext = name, ItemId = _latestItemId, LocationId = locationId, LocationRule = locationRule });
            }
        }

        private void SetCancelRequired()
        {
            try
            {
                // Exceptions from Cancel, such as a token source already disposed, are logged and
                // swallowed so cancel requests always continue.
                _tokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: {ex.Message}");
            }
        }

        private void TrackDoorStatus()
        {
            _doorStatusTracker.Start();
            VendingMachinesEventSource.Log.Info($"{GetName()}: Door tracking mode is started");
        }

        private void CancelTrackDoorStatus()
        {
            _doorStatusTracker.Stop();
            VendingMachinesEventSource.Log.Info($"{GetName()}: Door tracking mode is stopped");
        }

        private void DoorStatusTracker_DoorStatusChangedEvent(object sender, DoorStatusArgs e)
        {
            // Only transitions to closed are forwarded; openings reported by the tracker fire no
            // event.
            if (e.DoorIsClosed)
            {
                FireEvent(EventType.DoorStatusClosed, new EventParams());
            }
        }

        private bool IsDoorTracking()
        {
            if (_doorStatusTracker.IsTracking)
            {
                VendingMachinesEventSource.Log.Info($"{GetName()}: Door tracking mode is active");
                return true;
            }
            return false;
        }

        private void FireCustomEvent(EventParams @event, string token)
        {
            // Wraps the single token in an array and always sends it as a non-manageable info
            // message; a null token is passed through as an array entry.
            base.FireCustomEvent(@event, new[] { token }, CustomVendingMessageType.NotManageable, CustomVendingMessageSeverity.Info);
        }

        public override void Dispose()
        {
            // Null checks cover an adapter that was never initialized.
            if (_doorStatusTracker != null)
            {
                _doorStatusTracker.Dispose();
            }

            if (_autoCrib != null)
            {
                _autoCrib.Dispose();
            }

            if (_tokenSource != null)
            {
                _tokenSource.Dispose();
            }
        }

        /// <summary>
        /// Before initialization the address is null, so the name shows only the slash and port.
        /// </summary>
        protected override string GetName() => $"{nameof(AutoCribVX1000Adapter)} ({IPAddress}/{TCPPortNo}) [{Description()}]";
    }
}
