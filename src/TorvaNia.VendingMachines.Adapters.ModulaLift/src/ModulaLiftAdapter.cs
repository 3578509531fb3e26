/*
 * Drives a Modula vertical lift through the ModulaLift client to bring trays to a bay opening and
 * point at the pick position. Pick requests are parsed into ModulaEventParams, whose PickLocation
 * entries come from PickLocation.Parse. OpenLocation and ShowModule hold the _sync lock while they
 * return any wrong tray, fetch the needed one and poll the machine status through WaitForState.
 * Lock and CancelPickMany cancel the shared _tokenSource, which ends a running OpenLocation early
 * or stops its wait for confirmation. OnInitialize must run first, because it creates the
 * ModulaLift instance that every other method uses.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    public class ModulaLiftAdapter : AdapterBase
    {
        /// <summary>
        /// Created once in OnInitialize and reused when it is called again; the other members use
        /// it without a null check.
        /// </summary>
        private ModulaLift _modula;
        /// <summary>
        /// A new source is made for each locked OpenLocation run, and SetCancelRequired cancels it,
        /// so a Lock affects only the pick in progress.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Set to the first pick location while OpenLocation serves a tray, and cleared when that
        /// run ends; a second open for the same tray takes the short path at the top of
        /// OpenLocation.
        /// </summary>
        private PickLocation _currentLocation;
        private FetchModuleCounter _fetchCounter = new FetchModuleCounter();

        /// <summary>
        /// Holds the settings address as given, port included, so IsInitialized can compare it with
        /// later settings strings.
        /// </summary>
        private string ipAddressWithPort;
        private string IPAddress;
        /// <summary>
        /// Serializes the tray-moving sequences of OpenLocation and ShowModule so two of them never
        /// command the lift at once.
        /// </summary>
        private object _sync = new object();

        private int TCPPortNo = 11000;
        /// <summary>
        /// Number of one-second polls WaitForState allows once the machine reports manual
        /// intervention.
        /// </summary>
        private int _statusErrorCommandTimeout = 120;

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
            // The port may be part of the address string; without one, 11000 is used.
            TCPPortNo = NetHelper.GetPortNo(settings.IPAddress) ?? 11000;

            if (_modula == null)
                _modula = new ModulaLift();
            _modula.IPAddress = IPAddress;
            _modula.PortNo = TCPPortNo;
            _modula.MachineNo = settings.BoxNumber;

            // A status error here fails initialization, but the ModulaLift instance and its
            // address settings remain for the next attempt.
            var response = _modula.GetStatus();
            if (response.IsError())
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()} initialization error (machine number {settings.BoxNumber}): {response.GetErrorMessage()}");
                return false;
            }

            // Resets the laser, display and LED bar so no pointer is left over from an earlier
            // session.
            _modula.LaserOnOff(false);
            _modula.DisplayText(null, null);
            _modula.LedBarOff();

            VendingMachinesEventSource.Log.Info($"{GetName()} was initialized (machine number {_modula.MachineNo})");
            return true;
        }

        public override bool IsInitialized(InitializeSettings settings)
        {
            // Reports false when the adapter was never set up, when a non-empty address in the
            // settings differs from the stored one, or when the machine number changed, so the
            // caller initializes again.
            if (string.IsNullOrWhiteSpace(IPAddress) ||
                (!string.IsNullOrWhiteSpace(settings.IPAddress) && ipAddressWithPort != settings.IPAddress) ||
                (_modula == null || _modula.MachineNo != settings.BoxNumber))
                return false;
            return base.IsInitialized(settings);
        }

        /// <summary>
        /// Besides the base checks, a multi-location pick must use a single HardwareAddress,
        /// because one call serves one module.
        /// </summary>
        private void ValidatePickLocations(PickOperationSettings operationSettings)
        {
            base.ValidatePickLocations(operationSettings, true, true, GetName());

            if (operationSettings.PickLocations.Count() > 1)
            {
                if (operationSettings.PickLocations.Select(x => x.HardwareAddress).Distinct().Count() > 1)
                    throw new Exception(GetName() + ": pick from more locations is allowed for one module only (" +
                                        string.Join(",", operationSettings.PickLocations.Select(x => x.Location)) +
                                        ").");
            }
        }



        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            ModulaEventParams @event = null;

            // Only these operation types carry pick locations. For them, the bay taken from the
            // first parsed location is set on the lift before dispatch; Finish and ShowModule read
            // ColumnId instead.
            if (new[] { OperationType.Open, OperationType.Lock, OperationType.CancelPickMany, OperationType.Show }.Contains(operationType))
            {
                ValidatePickLocations(operationSettings);
                @event = GetEvent(operationSettings);
                _modula.BayNo = @event.PickLocations.First().BayNo;
            }

            switch (operationType)
            {
                case OperationType.Lock:
                    return this.LockLocation(@event);
                case OperationType.Open:
                    return this.OpenLocation(@event);
                case OperationType.CancelPickMany:
                    return this.CancelPickMany(@event);
                case OperationType.Show:
                    return this.ShowLocation(@event);
                case OperationType.Finish:
                    return this.OnFinish(operationSettings.ColumnId, operationSettings.Reason?.ToLower() == "dispose");
                case OperationType.ShowModule:
                    return this.ShowModule(operationSettings.ColumnId, operationSettings.TransactionId);
                default:
                    // Any other operation type ends here with an exception.
                    throw new ArgumentNullException(GetName() + ": Not implemented operation operationType");
            }
        }

        /// <summary>
        /// Brings the tray of the first pick location to the opening, shows the pick position, then
        /// blocks until it is confirmed or cancelled. Returns false only on status or pick errors
        /// or manual intervention. A timeout in WaitForState is only logged, and the flow goes on
        /// with the last status.
        /// </summary>
        private bool OpenLocation(ModulaEventParams @event)
        {
            // Short path when the same tray is already being served and no cancel is pending. It
            // fires the events and moves the pointer without taking _sync or moving any tray.
            if (_tokenSource?.IsCancellationRequested != true && 
                _currentLocation != null && _currentLocation.TrayNo == @event.PickLocations.First().TrayNo)
            {
                var pickLocation = @event.PickLocations.First();

                base.FireEvent(EventType.ItemPresented, @event);
                base.FireEvent(EventType.WaitingForCustomerToConfirm, @event);

                if (!PreventVisualization(@event))
                {
                    _modula.LaserGo(pickLocation.XMid, pickLocation.YMid);
                    _modula.LaserOnOff(true);
                    _modula.DisplayText(pickLocation.Item, pickLocation);
                    _modula.LedBarOn(pickLocation);
                }
                return true;
            }

            // A request for a different tray first sets IsConfirmed, the same flag OnFinish sets,
            // and does so before waiting on the lock.
            if (_currentLocation != null && _currentLocation.TrayNo != @event.PickLocations.First().TrayNo)
                _modula.IsConfirmed = true;

            lock (_sync)
            {
                VendingMachinesEventSource.Log.Info(
                    $"{GetName()}: open location {@event.Location} for item '{@event.ItemId}':'{@event.ItemIdentification}'");

                // Replaces the token so a cancel left from an earlier pick does not stop this one.
                _tokenSource?.Dispose();
                _tokenSource = new CancellationTokenSource();

                var response = _modula.GetStatus();
                if (response.IsError())
                {
                    ErrorToken = response.GetErrorToken() ?? ("OpenLocationFailed");
                    ErrorDescription = GetName() + ": error - " + response.GetErrorMessage();
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: Invalid status code '{response}', reason: {response.GetErrorMessage()}");
                    return false;
                }

                // Waits up to 30 polls for the machine to finish any movement in progress, meaning
                // the pick and executing tray positions are equal.
                response = WaitForState(CustomEventConfig.GetForDialog(@event, null), response, 30, x => x.Pos1PickTray == x.Pos1ExeTray);
                if (CheckIsManualIntervention(response))
                    return false;

                _currentLocation = @event.PickLocations.First();
                // A different tray in the opening (position not 0) is returned first, and the lift
                // must report both positions as 0 before the new tray is requested.
                if (!_modula.IsRequiredTray(_currentLocation.TrayNo, response.Pos1PickTray) && response.Pos1PickTray != 0)
                {
                    FireCustomEvent(@event, ResourceTokens.FetchingTray);
                    _modula.ReturnTray();

                    response = WaitForState(CustomEventConfig.GetForDialog(@event, ResourceTokens.FetchingTray), response, 50, x => (x.Pos1PickTray == 0 && x.Pos1ExeTray == 0));
                    if (CheckIsManualIntervention(response))
                        return false;
                }

                // A Lock that arrived during the tray movement ends the run here. No confirmation
                // is awaited, and the current location is cleared.
                if (_tokenSource.IsCancellationRequested)
                {
                    base.FireEvent(EventType.ItemPresented, @event);
                    base.FireNextEvent();
                    _currentLocation = null;
                    return true;
                }

                // Go Pick
                if (!_modula.IsRequiredTray(_currentLocation.TrayNo, response.Pos1PickTray))
                {
                    FireCustomEvent(@event, ResourceTokens.FetchingTray);
                    var pickResponse = _modula.PickTray(_currentLocation.TrayNo);
                    if (!CheckIsPickResponseCorrect(pickResponse))
                        return false;

                    response = WaitForTrayInOpening(response, 50, _currentLocation.TrayNo, CustomEventConfig.GetForDialog(@event, ResourceTokens.FetchingTray));
                    if (CheckIsManualIntervention(response))
                        return false;
                }


                if (!PreventVisualization(@event))
                {
                    _modula.LaserGo(_currentLocation.XMid, _currentLocation.YMid);
                    _modula.LaserOnOff(true);
                    _modula.DisplayText(_currentLocation.Item, _currentLocation);
                    _modula.LedBarOn(_currentLocation);
                }

                base.FireEvent(EventType.ItemPresented, @event);
                base.FireEvent(EventType.WaitingForCustomerToConfirm, @event);

                // A Lock can also arrive while the pointer is being set, so the cancel is checked
                // again before the blocking wait.
                if (_tokenSource.IsCancellationRequested)
                {
                    base.FireNextEvent();
                    _currentLocation = null;
                    return true;
                }

                // Blocks until the operator confirms or cancels, or until _tokenSource is
                // cancelled by Lock or CancelPickMany.
                var manipulationResult = _modula.WaitForConfirmOrCancel(_tokenSource);
                ProcessResult(manipulationResult, @event);

                // Switches off the visual pointers after every confirm or cancel; the tray itself
                // stays in the opening.
                _modula.LaserOnOff(false);
                _modula.DisplayText(null, null);
                _modula.LedBarOff();

                _currentLocation = null;
                return true;
            }
        }

        /// <summary>
        /// Any result other than Canceled counts as Confirmed. On cancel, Canceled is fired only
        /// when FireNextEvent reports it fired nothing.
        /// </summary>
        private void ProcessResult(ManipulationResultType resultType, ModulaEventParams @event)
        {
            if (resultType == ManipulationResultType.Canceled)
            {
                if (!FireNextEvent())
                    base.FireEvent(EventType.Canceled, @event);
            }
            else
                base.FireEvent(EventType.Confirmed, @event);
        }

        /// <summary>
        /// Always sets IsConfirmed. Only a "dispose" reason, compared case-insensitively by
        /// PerformOperation, also returns the tray and parks the laser and LED bar.
        /// </summary>
        protected override bool OnFinish(string columnId, bool dispose)
        {
            _modula.IsConfirmed = true;
            if (dispose)
            {
                _modula.ReturnTray();

                _modula.LaserHome();
                _modula.LedBarOff();
            }
            return true;
        }

        /// <summary>
        /// Switches the laser off before moving it and on afterwards, pointing at the centre of the
        /// first location.
        /// </summary>
        public void LaserGo(PickOperationSettings operationSettings)
        {
            ModulaEventParams @event = GetEvent(operationSettings);
            _modula.LaserOnOff(false);
            _modula.LaserGo(@event.PickLocations.First().XMid, @event.PickLocations.First().YMid);
            _modula.LaserOnOff(true);
        }

        public void LaserHome()
        {
            _modula.LaserHome();
        }

        public void DisplayText(string message, PickOperationSettings operationSettings)
        {
            ModulaEventParams @event = GetEvent(operationSettings);
            _modula.DisplayText(message, @event.PickLocations.First());
        }

        /// <summary>
        /// Validates like PerformOperation, but passes the event straight to OpenLocation without
        /// setting BayNo.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);
            return this.OpenLocation(GetEvent(operationSettings));
        }

        /// <summary>
        /// columnName must be "bay;tray", e.g. "2;15" gives bay 2 and tray 15. A second call for a
        /// column that _fetchCounter still holds returns true at once without moving anything.
        /// </summary>
        private bool ShowModule(string columnName, string transactionId)
        {
            var items = columnName?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (items == null || items.Length != 2)
                throw new Exception($"{GetName()}: invalid parameter '{columnName}' for ShowModule operation.");

            if (!Int32.TryParse(items[0], out int bayNo))
                throw new Exception($"{GetName()}: invalid bay number '{items[0]}' for ShowModule operation");

            if (!Int32.TryParse(items[1], out int trayNo))
                throw new Exception($"{GetName()}: invalid tray number '{items[1]}' for ShowModule operation");

            if (!_fetchCounter.Acquire(columnName, transactionId))
            {
                VendingMachinesEventSource.Log.Info($"{GetName()}: column '{columnName}' is already fetching ...");
                return true;
            }

            var eventParams = new EventParams { Location = columnName, TransactionId = transactionId };
            try
            {
                lock (_sync)
                {
                    _modula.BayNo = bayNo;
                    VendingMachinesEventSource.Log.Info($"{GetName()}: fetching tray '{trayNo}'");
                    var response = _modula.GetStatus();
                    if (response.IsError())
                    {
                        ErrorToken = response.GetErrorToken() ?? ("OpenLocationFailed");
                        ErrorDescription = GetName() + ": error - " + response.GetErrorMessage();
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: Invalid status code '{response}'");
                        base.FireEvent(EventType.Exception, eventParams);
                        return false;
                    }

                    // The same sequence as OpenLocation: wait for movement to end, return a
                    // different tray, then pick. Every failure fires an Exception event before
                    // returning false.
                    response = WaitForState(CustomEventConfig.Get(eventParams), response, 30, x => x.Pos1PickTray == x.Pos1ExeTray);
                    if (CheckIsManualIntervention(response))
                    {
                        base.FireEvent(EventType.Exception, eventParams);
                        return false;
                    }

                    if (!_modula.IsRequiredTray(trayNo, response.Pos1PickTray))
                    {
                        if (response.Pos1PickTray != 0)
                        {
                            _modula.ReturnTray();
                            // The wait for the tray to return is 20 polls here, compared with 50
                            // in OpenLocation.
                            response = WaitForState(CustomEventConfig.Get(eventParams), response, 20, x => x.Pos1PickTray == 0 && x.Pos1ExeTray == 0);
                            if (CheckIsManualIntervention(response))
                            {
                                base.FireEvent(EventType.Exception, eventParams);
                                return false;
                            }

                        }

                        var pickResponse = _modula.PickTray(trayNo);
                        if (!CheckIsPickResponseCorrect(pickResponse))
                        {
                            base.FireEvent(EventType.Exception, eventParams);
                            return false;
                        }

                        // The result of this wait is not checked, so ModuleShown is fired after it
                        // even on a timeout.
                        WaitForTrayInOpening(response, 50, trayNo, CustomEventConfig.Get(eventParams));

                    }
                }
            }
            finally
            {
                // Runs on every exit after a successful Acquire, including the early returns, so
                // the column becomes fetchable again. The value Release returns becomes the
                // TransactionId of the ModuleShown event.
                eventParams.TransactionId = _fetchCounter.Release(columnName, transactionId);
            }

            base.FireEvent(EventType.ModuleShown, eventParams);
            return true;
        }

        /// <summary>
        /// Converts the logical tray number with GetMachineTrayNo, because the status reports
        /// machine tray numbers, and waits until both positions show that tray.
        /// </summary>
        private CommandStatusResponse WaitForTrayInOpening(CommandStatusResponse status, int timeOutSecs, int trayNo, CustomEventConfig eventConfig)
        {
            var machineTrayNo = _modula.GetMachineTrayNo(trayNo);
            return WaitForState(eventConfig, status, timeOutSecs, x => x.Pos1PickTray == machineTrayNo && x.Pos1ExeTray == machineTrayNo);
        }

        /// <summary>
        /// Polls GetStatus once a second until the predicate holds or the count runs out, then
        /// returns the last status either way. With timeOutSecs 30 and no manual mode, it polls at
        /// most 30 times. Entering manual mode resets the count to 120 and fires
        /// ReturnToAutomaticMode once. Leaving it restores the full 30 and repeats the dialog's
        /// last token.
        /// </summary>
        private CommandStatusResponse WaitForState(CustomEventConfig eventConfig, CommandStatusResponse status, int timeOutSecs, Func<CommandStatusResponse, bool> predicate)
        {
            // A status that already matches returns at once, with no sleep.
            if (predicate(status))
                return status;

            int timeOut = timeOutSecs;
            bool isManualMode = false;

            while (true)
            {
                if (timeOut == 0)
                {
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: wait timeout with status '{status}'");
                    return status;
                }

                Thread.Sleep(TimeSpan.FromSeconds(1));
                status = _modula.GetStatus();

                if (status?.IsManualIntervention() == true)
                {
                    if (!isManualMode)
                    {
                        // Dialog events get an informational message and other message types a
                        // warning.
                        var severity = (eventConfig.MessageType == CustomVendingMessageType.Dialog)
                            ? CustomVendingMessageSeverity.Information
                            : CustomVendingMessageSeverity.Warning;
                        timeOut = _statusErrorCommandTimeout;
                        isManualMode = true;

                        FireCustomEvent(eventConfig.Event, ResourceTokens.ReturnToAutomaticMode, severity, eventConfig.MessageType);
                    }
                }
                else if (isManualMode)
                {
                    if (eventConfig.MessageType == CustomVendingMessageType.Dialog)
                        FireCustomEvent(eventConfig.Event, eventConfig.LastToken, messageType: eventConfig.MessageType);
                    timeOut = timeOutSecs;
                    isManualMode = false;
                }

                if (predicate(status))
                    return status;

                timeOut--;
            }
        }

        /// <summary>
        /// Records the error token, with OpenLocationFailed when none is given, and the description
        /// for the caller before reporting failure.
        /// </summary>
        private bool CheckIsPickResponseCorrect(CommandResponse response)
        {
            if (response.IsError())
            {
                ErrorToken = response.GetErrorToken() ?? ("OpenLocationFailed");
                ErrorDescription = GetName() + ": error - " + response.GetErrorMessage();
                VendingMachinesEventSource.Log.Failure($"{GetName()}: Invalid pick response '{response}', reason: {response.GetErrorMessage()}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The only check applied after waits, so a status still in manual mode after a timeout
        /// becomes a ReturnToAutomaticMode error.
        /// </summary>
        private bool CheckIsManualIntervention(CommandStatusResponse response)
        {
            if (response?.IsManualIntervention() == true)
            {
                ErrorToken = ResourceTokens.ReturnToAutomaticMode;
                ErrorDescription = GetName() + ": error - Machine in manual mode";
                VendingMachinesEventSource.Log.Failure($"{GetName()}: Invalid status code '{response}', reason: Machine in manual mode");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inventory or adjustment runs over several locations do not move the laser, display or
        /// LED bar.
        /// </summary>
        private bool PreventVisualization(ModulaEventParams @event)
        {
            return IsInventory(@event.Reason) && @event.PickLocations.Length > 1;
        }

        private bool IsInventory(string reason) => reason == "Inventory" || reason == "Adjustment";

        /// <summary>
        /// Wraps the single token in an array and fills in the dialog and information defaults for
        /// the base call.
        /// </summary>
        private void FireCustomEvent(EventParams @event, string token, CustomVendingMessageSeverity severity = CustomVendingMessageSeverity.Information, CustomVendingMessageType messageType = CustomVendingMessageType.Dialog, Tuple<string, string>[] data = null)
        {
            base.FireCustomEvent(@event, new[] { token }, messageType, severity, data);
        }

        /// <summary>
        /// Points at the location without taking _sync or moving a tray. The LED bar is switched
        /// off first so only the new position is lit.
        /// </summary>
        private bool ShowLocation(ModulaEventParams @event)
        {
            var pickLocation = @event.PickLocations.First();
            _modula.LaserGo(pickLocation.XMid, pickLocation.YMid);
            _modula.LaserOnOff(true);
            _modula.DisplayText(pickLocation.Item, pickLocation);
            _modula.LedBarOff();
            _modula.LedBarOn(pickLocation);
            return true;
        }

        /// <summary>
        /// Adds a Canceled event with AddEvent, then cancels the token that a running OpenLocation
        /// checks.
        /// </summary>
        private bool LockLocation(EventParams @event)
        {
            VendingMachinesEventSource.Log.Info(GetName() + ": Request for lock for '" + @event.HardwareAddress + "' (location: " + @event.Location);
            base.AddEvent(EventType.Canceled, @event);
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
            if (_modula != null)
                _modula.Dispose();
            _tokenSource?.Dispose();
        }

        /// <summary>
        /// Cancel on a disposed source throws ObjectDisposedException; that exception is logged and
        /// not rethrown.
        /// </summary>
        private void SetCancelRequired()
        {
            try
            {
                _tokenSource?.Cancel();
            }
            catch (Exception exc)
            {
                VendingMachinesEventSource.Log.Failure(GetName() + ": " + exc.Message);
            }
        }

        /// <summary>
        /// Header fields are copied from the first raw location. PickLocations parses every entry,
        /// so one badly formatted location throws for the whole request.
        /// </summary>
        private ModulaEventParams GetEvent(PickOperationSettings operationSettings)
        {
            var pickLocation = operationSettings.PickLocations.First();
            return new ModulaEventParams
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

        protected override string GetName()
        {
            return "ModulaLiftAdapter [" + Description() + "]";
        }
    }
}
