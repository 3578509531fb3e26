/*
 * Drives a rotating TX750 storage machine over a serial COM port. Initialization opens the port,
 * checks that the device answers a version query, locks the rotator motor and calibrates. Pick
 * requests check that their dash-separated locations are neighbours in one module. The carousel is
 * then rotated to the target, the location lights come on, and the door is followed through
 * opening and closing while events are fired. One lock object serializes the hardware sequences,
 * and one CancellationTokenSource, replaced by each long operation and cancelled by any new pick
 * or cancel request, lets door waits end early.
 */
namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    using Eldatix.TorvaNia.VendingMachines.CrossCutting;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Eldatix.TorvaNia.VendingMachines;
    using TorvaNia.VendingMachines.Adapters.AutoCrib.Extensions;

    /// <summary>
    /// Door tracking and motor-lock tracking run outside the request path and report through
    /// events. While door tracking is active, every hardware sequence that checks IsDoorTracking
    /// refuses to run and returns false.
    /// </summary>
    public class AutoCribTX750Adapter : AdapterBase
    {
        /// <summary>
        /// Created once, on the first successful pass through OnInitialize, and reused afterwards.
        /// Each sequence calls Open with the current port before sending commands.
        /// </summary>
        private AutoCribTX750 _autoCrib;
        /// <summary>
        /// Built on the same device instance. Its IsTracking flag makes OpenLocation, ShowColumn,
        /// PositionLightOn and OpenDoors return false.
        /// </summary>
        private AutoCribDoorStatusTracker _doorStatusTracker;
        /// <summary>
        /// Started only after OpenDoors unlocks the motor. Its change event re-locks the motor, and
        /// LockMachine stops it.
        /// </summary>
        private AutoCribMotorLockTracker _motorLockTracker;
        /// <summary>
        /// Only overwritten when the configured port passes validation; otherwise the previous
        /// value is kept, which is 0 before any valid port was set.
        /// </summary>
        private short _comPort;
        /// <summary>
        /// Set when a pick starts and cleared only when it completes normally, so cancel events
        /// built in ProcessCancelOperation carry the item of the pick in progress.
        /// </summary>
        private string _latestItemId;
        /// <summary>
        /// Written only by CheckComPortCommunication; IsInitialized reports false while it is
        /// false, whatever the base class says.
        /// </summary>
        private bool _isCOMValid = false;
        /// <summary>
        /// Used two ways: as the number of 500 ms polls in WaitForInitIsFinished (120 polls, about
        /// 60 seconds), and as the per-location multiplier for the final door-close wait in
        /// OpenLocation.
        /// </summary>
        private const int Timeout = 120;
        /// <summary>
        /// One source per long operation. SetCancelRequired cancels whichever source is current;
        /// OpenLocation, ShowColumn and OpenDoors dispose the previous one and create a new one
        /// while holding _sync.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// True for the whole of OnInitialize, so operations arriving meanwhile block in
        /// WaitForInitIsFinished.
        /// </summary>
        private bool _initInProgress = false;
        /// <summary>
        /// Lets ShowColumn ignore a repeated request for a column that is already being fetched.
        /// </summary>
        private FetchModuleCounter _fetchCounter = new FetchModuleCounter();
        /// <summary>
        /// Serializes the device command sequences and the motor-lock event handler so their
        /// commands do not interleave on the port.
        /// </summary>
        private object _sync = new object();

        protected override bool OnInitialize(InitializeSettings settings)
        {
            try
            {
                // Raised before any other step and lowered in the finally block, so waiting
                // callers are released even when initialization returns false or throws.
                _initInProgress = true;
                base.OnInitialize(settings);
                if (IsConfiguredComPortValid(settings.ComPortNo))
                {
                    _comPort = settings.ComPortNo;
                }

                // Device and trackers are created once, so a repeated initialization does not
                // subscribe the event handlers a second time.
                if (_autoCrib == null)
                {
                    ClearComCache(_comPort);
                    _autoCrib = new AutoCribTX750();
                    _autoCrib.OnComError += AutoCrib_OnComError;

                    _doorStatusTracker = new AutoCribDoorStatusTracker(_autoCrib);
                    _doorStatusTracker.DoorStatusChangedEvent += DoorStatusTracker_DoorStatusChangedEvent;

                    _motorLockTracker = new AutoCribMotorLockTracker();
                    _motorLockTracker.MotorLockChangeEvent += MotorLockTracker_MotorLockChangeEvent;
                }

                // On failure the connection error token and message are already set, and the
                // method returns before the motor is locked or calibration runs.
                if (!CheckComPortCommunication())
                {
                    return false;
                }

                // A failed motor lock is only logged inside LockRotatorMotor, so initialization
                // continues to calibration regardless.
                LockRotatorMotor();

                if (!Calibrate())
                {
                    return false;
                }

                _autoCrib.CLTF(0);
                VendingMachinesEventSource.Log.Info($"{GetName()} is initialized");
                return true;
            }
            finally
            {
                // Runs on every exit path, including the early false returns and exceptions.
                _initInProgress = false;
            }
        }

        public override bool IsInitialized(InitializeSettings request)
        {
            // A port that failed the version check makes the adapter report uninitialized even if
            // the base initialization succeeded.
            return _isCOMValid && base.IsInitialized(request);
        }
        
        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            EventParams @event = null;
            // Only these three operations carry pick locations. Their event parameters describe
            // the first location, and invalid location sets throw here.
            if (operationType == OperationType.LockLocation || operationType == OperationType.OpenLocation || operationType == OperationType.CancelPick)
            {
                ValidatePickLocations(operationSettings);
                var location = operationSettings.PickLocations.First();
                @event = new EventParams()
                {
                    Location = location.Location,
                    LocationId = location.LocationId,
                    HardwareAddress = location.HardwareAddress,
                    Quantity = location.Quantity,
                    ItemId = location.ItemId,
                    LocationRule = location.LocationRule,
                    TransactionId = operationSettings.TransactionId
                };
            }

            // Every operation, including the ones without locations, waits here for any running
            // initialization to end.
            WaitForInitIsFinished();
            switch (operationType)
            {
                case OperationType.LockLocation:
                    return LockLocation(@event);
                case OperationType.OpenLocation:
                    return OpenLocation(@event, operationSettings.Locations(), operationSettings.GetLocationsCount());
                case OperationType.CancelPick:
                    return CancelPickMany(@event);
                case OperationType.ShowColumn:
                    return ShowColumn(operationSettings.ColumnId, operationSettings.TransactionId);
                case OperationType.CancelShowColumn:
                    return CancelShowColumn();
                case OperationType.RetrieveDoorStatus:
                    return RetrieveDoorStatus();
                case OperationType.IlluminatePosition:
                    // MessageContext must hold an int array; any other type makes the cast throw.
                    return PositionLightOn((int[])operationSettings.MessageContext);
                case OperationType.OpenDoors:
                    return OpenDoors();
                case OperationType.CancelOpenDoors:
                    return CancelOpenDoors();
                case OperationType.LockMachine:
                    return LockMachine();
                case OperationType.TrackDoor:
                    TrackDoorStatus(); // the operation is not blocking, it returns immediately
                    return true;
                case OperationType.CancelTrackDoor:
                    CancelTrackDoorStatus();
                    return true;
                case OperationType.FireQueuedEvent:
                    return OnFinish(null, true);
                default:
                    // Any operation type without a case throws.
                    throw new ArgumentNullException($"{GetName()}: Not implemented operation {nameof(operationType)}");
            }
        }

        internal void ValidatePickLocations(PickOperationSettings operationSettings)
        {
            // The base class checks run first; the rest enforce TX750 layout rules.
            base.ValidatePickLocations(operationSettings, true, true, GetName());

            // Several locations are accepted only when all of them share one hardware address,
            // which limits a multi-pick to a single module.
            if (operationSettings.PickLocations.Count() > 1)
            {
                if (operationSettings.PickLocations.Select(x => x.HardwareAddress).Distinct().Count() > 1)
                {
                    throw new Exception($"{GetName()}: pick from more locations is allowed for one module only ({string.Join(",", operationSettings.Locations())}).");
                }
            }

            // T017400: validate if locations are neighbouring
            var toPickLocations = new List<(string Location, int Position, int Height)>();
            // Each location must have exactly three dash-separated parts. The second part is the
            // position and the third the height in millimetres, and both must parse as integers.
            // For example, "X-10-50" gives position 10 and height 50; the first part is not
            // checked here.
            foreach (var location in operationSettings.Locations())
            {
                var parts = location.Split('-');
                if (parts.Length != 3)
                {
                    throw new Exception($"{GetName()}: invalid pick location format '{location}'");
                }

                if (!int.TryParse(parts[1], out int position))
                {
                    throw new Exception($"{GetName()}: tambour position has to be numeric value: {location}");
                }

                if (!int.TryParse(parts[2], out int height))
                {
                    throw new Exception($"{GetName()}: location height has to be numeric value: {location}");
                }
                
                toPickLocations.Add((location, position, height));
            }

            // make sure when multiple locations are picked at once, then they are neighbouring
            var pickedLocations = new Dictionary<int, int>(); // position, height
            // Locations are taken in ascending position order, and each one after the first must
            // start exactly where an already accepted one ends. For example, if a location at 10
            // has a height that converts to 5 positions, only a location at 15 can follow it.
            foreach (var pickItemLocation in toPickLocations.OrderBy(x => x.Position))
            {
                var location = pickItemLocation.Location;
                var position = pickItemLocation.Position;
                var heightMm = pickItemLocation.Height;

                // Two entries at the same position are rejected, even when their heights differ.
                if (pickedLocations.ContainsKey(position))
                {
                    throw new Exception($"{GetName()}: duplicate tambour position in pick locations: {location}");
                }

                var neighbourLocationExists = false;
                foreach (var pickedLocation in pickedLocations)
                {
                    if (pickedLocation.Key < position)
                    {
                        if (pickedLocation.Key + TX750PulsesConverter.ConvertMMToPositions(pickedLocation.Value) == position)
                        {
                            neighbourLocationExists = true;
                            break;
                        }
                    }
                    else if (pickedLocation.Key > position)
                    {
                        if (position + TX750PulsesConverter.ConvertMMToPositions(heightMm) == pickedLocation.Key)
                        {
                            neighbourLocationExists = true;
                            break;
                        }
                    }
                }

                // The first location has nothing to neighbour and is always accepted.
                if (pickedLocations.Any() && !neighbourLocationExists)
                {
                    throw new Exception($"{GetName()}: pick locations have to be neighbouring locations in selected module");
                }

                pickedLocations.Add(position, heightMm);
            }
        }

        /// <summary>
        /// Wait for autocrib initialization is finished - location validation has to wait until it is finished - locations mapping is loaded
        /// </summary>
        private void WaitForInitIsFinished()
        {
            // Returns at once when no initialization is running. Otherwise it polls every 500 ms,
            // and after 120 polls it sets the error token and description and throws.
            int counter = Timeout;
            while (_initInProgress)
            {
                Thread.Sleep(500);
                if ((counter = counter - 1) <= 0)
                {
                    ErrorToken = "InitializationError";
                    ErrorDescription = $"{GetName()}: vending machine initialization is not finished within time period";
                    throw new Exception($"{GetName()}: Initialization is not finished");
                }
            }
        }

        /// <summary>
        /// Same pick path as PerformOperation's OpenLocation case, except that the rotator motor is
        /// locked before the location is opened.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            WaitForInitIsFinished();
            VendingMachinesEventSource.Log.Info($"{GetName()} pick many is starting ...");
            ValidatePickLocations(operationSettings);
            var location = operationSettings.PickLocations.First();
            var @event = new EventParams()
            {
                Location = location.Location,
                LocationId = location.LocationId,
                HardwareAddress = location.HardwareAddress,
                Quantity = location.Quantity,
                ItemId = location.ItemId,
                LocationRule = location.LocationRule,
                TransactionId = operationSettings.TransactionId
            };
            LockRotatorMotor();
            return OpenLocation(@event, operationSettings.Locations(), operationSettings.GetLocationsCount());
        }

        private bool OpenLocation(EventParams @event, string[] sideLocations, int locationsCount)
        {
            // The running operation's token is cancelled before taking the lock, so a sequence
            // holding _sync stops waiting on the door and releases the lock.
            SetCancelRequired();
            lock (_sync)
            {
                try
                {
                    if (IsDoorTracking())
                    {
                        return false;
                    }

                    // From here on, cancel requests signal this pick's token.
                    _tokenSource?.Dispose();
                    _tokenSource = new CancellationTokenSource();
                    _autoCrib.DumpResponses();
                    _autoCrib.Open(_comPort);
                    
                    _latestItemId = @event.ItemId;
                    _autoCrib.DumpResponses();
                    _autoCrib.RFDS();
                    // A door-status reply without the closed code counts as an open door. The user
                    // is prompted to close it, with a wait of up to 60 before the pick continues.
                    if (!_autoCrib.Responses.CheckForCodes("FDC")) // if closed ok
                    {
                        FireCustomEvent(@event, ResourceTokens.CloseDoorToContinue, CustomVendingMessageType.Prompt);
                        // The flag starts true and is read afterwards as "still open", so it must
                        // end false for the pick to go on.
                        var closed = true;
                        _autoCrib.WaitForDoorStatus("FDC", 60, _tokenSource.Token, ref closed);
                        // A cancel during the close wait ends the pick with success, after firing
                        // queued events and without rotating.
                        if (_tokenSource.IsCancellationRequested)
                        {
                            FireNextEvent();
                            return true;
                        }

                        if (closed)
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: door is opened");
                            ErrorToken = "DoorOpenedError";
                            return false;
                        }
                        FireCustomEvent(@event, null);
                    }
                    
                    // The parsed triple feeds both the rotation (Item1 as location, Item2 and
                    // Item3 as bounds) and the light command, which takes Item3 and Item2 in that
                    // order.
                    var address = TX750Parser.ParseLocationAddress(sideLocations);

                    if (!ProcessFETWithCalibration(address.Item1, address.Item2, address.Item3))
                    {
                        return false;
                    }

                    // A cancel that arrives during rotation still reports the location as unlocked
                    // before the queued cancel events fire.
                    if (_tokenSource.IsCancellationRequested)
                    {
                        FireEvent(EventType.LocationUnlocked, @event);
                        FireNextEvent(); // fire queued events after UnlockedEvent
                        return true;
                    }

                    _autoCrib.DumpResponses();
                    _autoCrib.FD(zeroMode: false);
                    _autoCrib.LON(address.Item3, address.Item2);
                    // The unlocked event goes out before the queued events, so a cancel queued by
                    // LockLocation is delivered after it.
                    FireEvent(EventType.LocationUnlocked, @event);
                    FireNextEvent(); // fire queued events after UnlockedEvent
                    
                    var isOpen = false;
                    // Waits up to 60 for the door to open. A cancel resets the door mode and
                    // switches the lights off; a timeout resets the door mode and returns false.
                    _autoCrib.WaitForDoorStatus("FDO", 60, _tokenSource.Token, ref isOpen);
                    if (_tokenSource.IsCancellationRequested)
                    {
                        FireNextEvent(); // fire queued events after cancel event
                        _autoCrib.FD(zeroMode: true);
                        _autoCrib.LOF();
                        return true;
                    }
                    if (!isOpen)
                    {
                        _autoCrib.FD(zeroMode: true);
                        VendingMachinesEventSource.Log.Info($"{GetName()}: Door was not opened during OpenLocation");
                        return false;
                    }
                    VendingMachinesEventSource.Log.Info($"{GetName()}: Door is opened");
                    FireEvent(EventType.GetItem, @event);

                    _autoCrib.DumpResponses();
                    // Once the door is open, the door mode is reset, and the close wait scales
                    // with the number of locations: 2 locations give 2 × 120 = 240.
                    _autoCrib.FD(zeroMode: true);
                    _autoCrib.DumpResponses();
                    isOpen = true;
                    _autoCrib.WaitForDoorStatus("FDC", locationsCount * Timeout, _tokenSource.Token, ref isOpen);
                    if (_tokenSource.IsCancellationRequested)
                    {
                        FireNextEvent(); // fire queued events after cancel event
                        _autoCrib.LOF();
                        return true;
                    }

                    // A door still open after the wait is only logged; the delivery-complete
                    // event, lights-off and clearing of the item id happen either way.
                    if (isOpen)
                    {
                        VendingMachinesEventSource.Log.Info($"{GetName()}: Door was not closed after OpenLocation");
                    }
                    FireEvent(EventType.DeliveryCompleteTimeout, @event);
                    _autoCrib.LOF();
                    _latestItemId = null;
                    return true;
                }
                catch (Exception e)
                {
                    // Any exception resets the door mode and turns into an OpenLocationFailed
                    // error token with the location in the description, and the method returns
                    // false.
                    _autoCrib.FD(zeroMode: true);
                    ErrorToken = "OpenLocationFailed";
                    ErrorDescription = $"Error when opening {GetName()} location '{@event?.Location}': {e.Message}";
                    return false;
                }
            }
        }

        public bool ShowColumn(string columnName, string transactionId)
        {
            // A false Acquire means the same column is already being fetched, so this call reports
            // success without touching the device. Unlike OpenLocation, this method does not
            // cancel a running operation, so it waits on _sync until that operation finishes.
            if (!_fetchCounter.Acquire(columnName, transactionId))
            {
                VendingMachinesEventSource.Log.Info($"{GetName()}: column '{columnName}' is already fetching ...");
                return true;
            }

            try
            {
                lock (_sync)
                {
                    if (IsDoorTracking())
                    {
                        return false;
                    }

                    _tokenSource?.Dispose();
                    _tokenSource = new CancellationTokenSource();
                    _autoCrib.Open(_comPort);
                    _autoCrib.RFDS();
                    // The door must already report closed; unlike OpenLocation there is no prompt
                    // and no wait.
                    if (!_autoCrib.Responses.CheckForCodes("FDC"))
                    {
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: ShowColumn operation failed, door is opened");
                        ErrorToken = "DoorOpenedError";
                        return false;
                    }
                    // Rotation to the column uses fixed bounds rather than parsed location values.
                    if(!ProcessFETWithCalibration(columnName, 2000, 0))
                    {
                        return false;
                    }
                }
            }
            finally
            {
                // Release runs on every exit, including early returns and exceptions. Its return
                // value replaces the transaction id used in the ShowPickedColumn event, which
                // fires only when the rotation succeeded.
                transactionId = _fetchCounter.Release(columnName, transactionId);
            }

            FireEvent(EventType.ShowPickedColumn,
                new EventParams()
                {
                    Location = columnName, TransactionId = transactionId
                });
            return true;
        }

        /// <summary>
        /// Calibrates before every rotation, then hands both the FET call and Calibrate to
        /// TryFETAction. The FET call dumps responses before sending FET.
        /// </summary>
        private bool ProcessFETWithCalibration(string location, int upper, int lower)
        {
            if (!Calibrate())
            {
                return false;
            }

            return AutoCribCommands.TryFETAction(
                () =>
                {
                    _autoCrib.DumpResponses();
                    return _autoCrib.FET(location, upper, lower);
                },
                Calibrate, GetName());
        }

        private bool PositionLightOn(int[] positions)
        {
            lock (_sync)
            {
                if (IsDoorTracking())
                {
                    return false;
                }

                _autoCrib.Open(_comPort);
                // A null or empty array, or a single 0, turns all lights off instead of lighting
                // anything.
                if (positions == null || positions.Length == 0 || (positions.Length == 1 && positions[0] == 0))
                {
                    _autoCrib.LOF();
                    return true;
                }

                // T018108: AutoCribMCEConrolMachine calls IlluminatePosition but in TX750 there is single or multiple positions illuminated - not possible to set light per each illuminated position
                int[] unAssignedPosition = positions.OrderBy(x => x).ToArray();
                // Positions are sorted, and groups are taken one after another starting after -1.
                // Each group's first and last positions bound an LED range, a group holding only 0
                // is skipped, and all LEDs are sent in one comma-joined LON command.
                List<int> positionGroup = unAssignedPosition.GetNextPositionGroup(-1);
                var ledPositions = new List<int>();
                
                while (positionGroup.Count() > 0)
                {
                    if (positionGroup.Count() == 1 && positionGroup[0] == 0)
                    {
                        positionGroup = unAssignedPosition.GetNextPositionGroup(positionGroup.Last());
                        continue;
                    }

                    ledPositions.AddRange(TX750Parser.PositionsToLEDs(positionGroup.First(), positionGroup.Last()));
                    positionGroup = unAssignedPosition.GetNextPositionGroup(positionGroup.Last());
                }
                _autoCrib.LON(string.Join(",", ledPositions));

                return true;
            }
        }

        private bool OpenDoors()
        {
            lock (_sync)
            {
                if (IsDoorTracking())
                {
                    return false;
                }

                // Takes a fresh token so that CancelOpenDoors, which cancels the current source,
                // can end the open wait below.
                _tokenSource?.Dispose();
                _tokenSource = new CancellationTokenSource();
                _autoCrib.Open(_comPort);
                _autoCrib.RFDS();
                // Opening doors that already report open fails with DoorAlreadyOpened.
                if (!_autoCrib.Responses.CheckForCodes("FDC")) // if closed ok
                {
                    ErrorToken = "DoorAlreadyOpened";
                    return false;
                }

                if (_tokenSource.IsCancellationRequested)
                {
                    return true;
                }

                // check door status [this command will 'cancel' motor lock function]
                _autoCrib.FD(zeroMode: false);
                var isOpen = false;
                _autoCrib.WaitForDoorStatus("FDO", 60, _tokenSource.Token, ref isOpen);
                // A cancel or a timeout both reset the door mode and re-lock the motor. A cancel
                // returns true, while a timeout returns false.
                if (_tokenSource.IsCancellationRequested || !isOpen)
                {
                    _autoCrib.FD(zeroMode: true);
                    LockRotatorMotor();
                    if (_tokenSource.IsCancellationRequested)
                    {
                        return true;
                    }
                    VendingMachinesEventSource.Log.Info($"{GetName()}: Door was not opened during OpenDoors");
                    return false;
                }
                VendingMachinesEventSource.Log.Info($"{GetName()}: Door is opened");
                // doors are opened: don not maintain opened door in zero-position for rotation
                _autoCrib.FD(zeroMode: true);
                // Unlocking also starts the motor-lock tracker, whose change event locks the motor
                // again later.
                UnLockRotatorMotor();
                FireEvent(EventType.DoorOpeningCompleted, new EventParams());
                return true;
            }
        }

        /// <summary>
        /// Does not check door tracking. It always returns true and fires either the
        /// opening-completed or the closing-completed event, depending on whether the reply holds
        /// the open code.
        /// </summary>
        private bool RetrieveDoorStatus()
        {
            lock (_sync)
            {
                _autoCrib.Open(_comPort);
                _autoCrib.RFDS();
                var isOpen = _autoCrib.Responses.CheckForCodes("FDO");
                FireEvent(isOpen ? EventType.DoorOpeningCompleted : EventType.DoorClosingCompleted, new EventParams());
                return true;
            }
        }
        
        /// <summary>
        /// Sends no device command. It cancels the current token and queues CancelPickTimeout,
        /// which fires on the next FireNextEvent, for example after OpenLocation reports the
        /// location unlocked.
        /// </summary>
        private bool LockLocation(EventParams @event)
        {
            ProcessCancelOperation(EventType.CancelPickTimeout, @event.Location, @event.LocationId, @event.LocationRule, "LockLocation",
                $"Request for lock for '{@event.HardwareAddress}' (location: {@event.Location}", postponeFireEvent: true);
            return true;
        }

        private bool CancelPickMany(EventParams @event)
        {
            VendingMachinesEventSource.Log.Info($"{GetName()}: Request for Cancel PickMany (hwAddress: {@event.HardwareAddress}, location: {@event.Location})");
            LockLocation(@event);
            return true;
        }

        /// <summary>
        /// Fires CancelColumnFetch at once instead of queuing it.
        /// </summary>
        private bool CancelShowColumn()
        {
            ProcessCancelOperation(
                EventType.CancelColumnFetch,
                null,
                null,
                null,
                "ShowColumn",
                "Request for Cancel ShowColumn", 
                false);
            return true;
        }

        /// <summary>
        /// Fires the same CancelColumnFetch event type as CancelShowColumn, distinguished only by
        /// the "OpenDoor" context.
        /// </summary>
        private bool CancelOpenDoors()
        {
            ProcessCancelOperation(
                EventType.CancelColumnFetch,
                null,
                null,
                null,
                "OpenDoor",
                "Request for Cancel OpenDoors");
            return true;
        }

        /// <summary>
        /// Stopping the tracker after locking keeps it from acting on the motor later; the lights
        /// are switched off last.
        /// </summary>
        private bool LockMachine()
        {
            lock (_sync)
            {
                LockRotatorMotor();
                _motorLockTracker.Stop();
                _autoCrib.LOF();
                return true;
            }
        }

        /// <summary>
        /// Always cancels the current token first, then either queues the event through AddEvent or
        /// fires it at once, carrying the item id of the pick in progress.
        /// </summary>
        private void ProcessCancelOperation(EventType eventType, string location, string locationId, string locationRule, string name, string message,
            bool postponeFireEvent = false)
        {
            VendingMachinesEventSource.Log.Info($"{GetName()}: {message}");
            SetCancelRequired();
            if (postponeFireEvent)
            {
                AddEvent(eventType,
                    new EventParams()
                    {
                        Location = location,
                        EventContext = name,
                        ItemId = _latestItemId,
                        LocationId = locationId,
                        LocationRule = locationRule
                    });
            }
            else
            {
                FireEvent(eventType,
                    new EventParams()
                    {
                        Location = location,
                        EventContext = name,
                        ItemId = _latestItemId,
                        LocationId = locationId,
                        LocationRule = locationRule
                    });
            }
        }

        /// <summary>
        /// Opens the port itself. The tuple's Item1 is treated as the failure flag and Item2 as the
        /// message logged on failure.
        /// </summary>
        private bool Calibrate()
        {
            _autoCrib.Open(_comPort);
            var callResult = _autoCrib.Calibrate();
            if(callResult.Item1)
            {
                _autoCrib.DumpResponses();
                VendingMachinesEventSource.Log.Failure($"{GetName()}: {callResult.Item2}");
                ErrorToken = "AutocribCalibrationError";
                return false;
            }
            else
            {
                VendingMachinesEventSource.Log.Info($"{GetName()}: Calibration successfuly completed");
                return true;
            }
        }

        /// <summary>
        /// A reply without OK is logged and the responses are dumped, but nothing is thrown or
        /// returned, so callers always continue.
        /// </summary>
        private void LockRotatorMotor()
        {
            _autoCrib.Open(_comPort);
            _autoCrib.MLK();
            if (!_autoCrib.Responses.CheckForCodes("OK"))
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: Error when locking motor");
                _autoCrib.DumpResponses();
                return;
            }

            VendingMachinesEventSource.Log.Info($"{GetName()}: Rotator motor is locked ({StorageDeviceId})");
        }

        /// <summary>
        /// Sends MUL without opening the port; its one caller, OpenDoors, has already opened it.
        /// </summary>
        private void UnLockRotatorMotor()
        {
            _autoCrib.MUL();
            _motorLockTracker.Start();
        }

        /// <summary>
        /// Takes _sync so the re-lock does not interleave with another sequence. Exceptions are
        /// logged here rather than passed back to the tracker.
        /// </summary>
        private void MotorLockTracker_MotorLockChangeEvent(object sender, MotorLockArgs e)
        {
            lock (_sync)
            {
                try
                {
                    LockRotatorMotor();
                }
                catch (Exception ex)
                {
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: Motor lock change event error: {ex}");
                }
            }
        }

        /// <summary>
        /// Starting and stopping the tracker is all these two methods do; the IsDoorTracking checks
        /// elsewhere enforce the blocking.
        /// </summary>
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

        /// <summary>
        /// Only a closed door raises an event; reports of an open door are ignored.
        /// </summary>
        private void DoorStatusTracker_DoorStatusChangedEvent(object sender, DoorStatusArgs e)
        {
            if (e.DoorIsClosed)
            {
                FireEvent(EventType.DoorClosingCompleted, new EventParams());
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

        /// <summary>
        /// Errors other than a lost connection are ignored; the custom event carries the port
        /// number and the ConnectionLost token.
        /// </summary>
        private void AutoCrib_OnComError(object sender, ComPortErrorArgs e)
        {
            if (e?.IsConnectionLost == true)
            {
                FireCustomEvent(new EventParams()
                {
                    ComPortNumber = _comPort
                }, ResourceTokens.ConnectionLost, default(CustomVendingMessageType));
            }
        }

        /// <summary>
        /// Wraps one token in an array and always uses Warning severity.
        /// </summary>
        private void FireCustomEvent(EventParams @event, string token, CustomVendingMessageType messageType = CustomVendingMessageType.Prompt)
        {
            FireCustomEvent(@event, new[] { token }, messageType, CustomVendingMessageSeverity.Warning);
        }

        /// <summary>
        /// Does nothing when no operation has created a source yet. Any exception from Cancel is
        /// logged instead of thrown, so cancel requests always complete.
        /// </summary>
        private void SetCancelRequired()
        {
            try
            {
                _tokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: {ex.Message}");
            }
        }

        /// <summary>
        /// Sends the version request, waits one second, and treats any buffered reply as success
        /// without checking its content; exceptions also mark the port invalid.
        /// </summary>
        private bool CheckComPortCommunication()
        {
            try
            {
                _autoCrib.Open(_comPort);
                _autoCrib.RVN();
                Thread.Sleep(1000);
                _isCOMValid = _autoCrib.Responses.HasData;
                if (!_isCOMValid)
                {
                    SetConnectionErrorMessage();
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: cannot establish connection to vending machine");
                    return false;
                }

                _autoCrib.DumpResponses();
                return true;
            }
            catch (Exception e)
            {
                SetConnectionErrorMessage();
                VendingMachinesEventSource.Log.Failure($"{GetName()} error: {e}");
                _isCOMValid = false;
                return false;
            }
        }

        /// <summary>
        /// The NAME entry ends with the port number, so port 3 gives "(COM3)".
        /// </summary>
        private void SetConnectionErrorMessage()
        {
            ErrorToken = "CannotEstablishConnection";
            ErrorData = new Dictionary<string, string>
            {
                {
                    "NAME", $"{AdapterType.AUTOCRIB} (COM{_comPort})"
                }
            };
            ErrorDescription = $"Cannot establish connection to {GetName()} vending machine";
        }

        /// <summary>
        /// The door tracker, which was built on the device, is disposed before the device itself.
        /// </summary>
        public override void Dispose()
        {
            _doorStatusTracker?.Dispose();
            _motorLockTracker?.Dispose();
            _autoCrib?.Dispose();
            _tokenSource?.Dispose();
        }

        /// <summary>
        /// Includes the port and the description, for example "AutoCribTX750Adapter (COM3) [...]",
        /// so every log line and error identifies the machine.
        /// </summary>
        protected override string GetName()
        {
            return $"{nameof(AutoCribTX750Adapter)} (COM{_comPort}) [{Description()}]";
        }
        
    }
}
