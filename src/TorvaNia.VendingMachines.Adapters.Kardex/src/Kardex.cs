/*
 * Drives a tray machine over TCP by filling fields on the shared command builder _kb, building a
 * command string tagged with a host id, and sending it through the base class. PickTray and
 * ReturnTray advance the host id, while confirm, cancel, show-location and alive commands reuse
 * the current one, so the expected confirm, cancel and timeout replies carry the id of the last
 * pick or return. WaitForConfirmOrCancel polls replies every half second and reacts to flags that
 * other calls set while it runs: ShowLocation only queues a location for the loop to send, and
 * ReturnTray waits for the loop to end. SaveState and RestoreState snapshot the builder, so a
 * queued location or a refused cancel can be replayed after a cancel command resets it.
 */
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.Kardex
{
    internal class Kardex : TCPBase, IDisposable
    {
        #region -- Properties ------
        // Manual confirm order
        private string _processingOrder;

        // TCP
        private string _command = string.Empty;
        /// <summary>
        /// A single generator is used for both building commands and computing expected replies,
        /// which keeps sent commands and matched replies under the same id.
        /// </summary>
        private HostIdGenerator _hostID;

        // Logic-related modifiers
        private bool _isWaiting = false;
        /// <summary>
        /// Reset to true at the start of each wait, and cleared by StopKeepAlive to stop the loop's
        /// alive messages.
        /// </summary>
        private bool _keepAlliveAllowed = true;
        /// <summary>
        /// Set by ShowLocation and cleared by ShowLocationInternal; the wait loop sends the queued
        /// location while this is set.
        /// </summary>
        private bool _changeLocationInfo = false;
        /// <summary>
        /// True while a presented tray awaits a confirm or cancel; ConfirmAction sends nothing
        /// unless it is set, and Reconnect leaves the connection alone while it is set.
        /// </summary>
        private bool _waitingForConfirmCancel = false;
        /// <summary>
        /// True only while SendMovingCommand is sending; WaitOnMoveFinished polls it.
        /// </summary>
        private bool _machineIsMoving = false;
        #endregion

        protected override string GetName { get { return "Kardex"; } }

        /// <summary>
        /// When false, only a cancel reply ends the wait, and a confirm pressed at the machine
        /// makes the loop show the location again.
        /// </summary>
        public bool AllowMachineAction { get; set; } = true;

        /// <summary>
        /// When false, PickTray saves the builder as "pick", and a cancel at the machine makes the
        /// loop restore and re-show that pick instead of ending the wait.
        /// </summary>
        public bool CanCancel { get; set; } = true;

        public Kardex()
        {
            _kb = new KardexCommandBuilder();
            _hostID = new HostIdGenerator();
        }

        #region -- Checks ------
        public bool IsTrayArrivedResponseCorrent()
        {
            // The expected reply is "203" plus everything in the last command from its first '|'
            // onward; for a command "X|A|B" it is "203|A|B". _command must contain a '|', because
            // Substring(-1) throws.
            var mustResponse = "203" + this._command.Substring(this._command.IndexOf('|'));
            if (this.HasResponse(mustResponse))
            {
                return true;
            }

            return false;
        }

        public bool IsCanceled()
        {
            string canceled = _kb.GetExpectedCanceledResult(_hostID.Current);
            return _kb.IsCancelResponse(TcpResponses, canceled);
        }
        #endregion

        #region -- Main logic ------

        public ManipulationResultType WaitForConfirmOrCancel(CancellationTokenSource tokenSource)
        {
            // All three expected replies use the current id, which is the one set by the preceding
            // PickTray, so replies to older commands do not match.
            var resultConfirmed = _kb.GetExpectedConfirmedResult(_hostID.Current);
            var resultCanceled = _kb.GetExpectedCanceledResult(_hostID.Current);
            var timeout = _kb.GetExpectedTimeoutedResult(_hostID.Current);

            VendingMachinesEventSource.Log.Info(GetName + ": waiting for confirm/cancel of type '0|...' / '107|...'");
            _isWaiting = true;
            _changeLocationInfo = false;
            _keepAlliveAllowed = true;

            // ProcessingOrder exposes this order id only while the wait runs; the finally block
            // clears it.
            _processingOrder = _kb.ORDER;

            try
            {
                var responses = GetActionResponse(100);

                var isCancelled = false;
                var checkTimeInterval = new TimeIntervalCheck();
                while (true)
                {
                    // To prevent confirm wrong tray, cancel immediately if cancel is not allowed.
                    if (!CanCancel && _kb.IsCancelResponse(responses, resultCanceled))
                    {
                        VendingMachinesEventSource.Log.Info(GetName + ": on-machine cancel detected. Cancelling is not allowed for this operation.");
                        isCancelled = true;
                    }
                    else if (AllowMachineAction && _kb.IsConfirmOrCancelResponse(responses, resultConfirmed, resultCanceled)
                             || !AllowMachineAction && _kb.IsCancelResponse(responses, resultCanceled))
                    {
                        break;
                    }

                    if (!AllowMachineAction && _kb.IsConfirmResponse(responses, resultConfirmed))
                    {
                        // when it's not allowed to do any action on machine, we need to make sure the machine is showing location
                        this.ShowLocationInternal();
                        _waitingForConfirmCancel = true;
                    }
                    else if (_changeLocationInfo)
                    {
                        SaveState();
                        CancelAction(_kb.ADDR);
                        RestoreState();
                        this.ShowLocationInternal();
                        _waitingForConfirmCancel = true;
                    }
                    else if (isCancelled)
                    {
                        // If it isn't the same order id, it means it is storing to a new tray,
                        // So we need to restore the location otherwise machine will cancel the whole action.
                        WaitOnMoveFinished();
                        isCancelled = false;

                        this.RestoreState("pick");
                        this.ShowLocationInternal();

                        _waitingForConfirmCancel = true;
                    }

                    // A timeout reply for the current host id ends the wait with Timeout.
                    if (_kb.IsTimeoutResponse(responses, timeout))
                    {
                        VendingMachinesEventSource.Log.Info(GetName + ": waiting for confirm/cancel with result: TIMEOUT");
                        // avoid to cancel twice
                        if (!_kb.IsTimeoutResponse(responses, timeout))
                        {
                            CancelAction(_kb.ADDR);
                        }

                        return ManipulationResultType.Timeout;
                    }

                    // A null token never cancels the wait; a requested cancellation sends a cancel
                    // to the machine before returning.
                    if (tokenSource?.IsCancellationRequested ?? false)
                    {
                        VendingMachinesEventSource.Log.Info(GetName + ": waiting for confirm/cancel with result: CANCELLED BY SFI");
                        CancelAction(_kb.ADDR);
                        return ManipulationResultType.Canceled;
                    }

                    Thread.Sleep(500);

                    // Alive messages go out at most as often as checkTimeInterval allows
                    // (IsInSecond(3)), and only until StopKeepAlive is called.
                    if (_keepAlliveAllowed && checkTimeInterval.IsInSecond(3))
                    {
                        SendAliveMessage(_kb.ADDR);
                    }

                    responses = GetActionResponse(500);
                }

                // Reached only through the break; any reply that IsConfirmedResult does not
                // accept, including the cancel that ended the loop, is reported as Canceled.
                var result = _kb.IsConfirmedResult(responses) ? ManipulationResultType.Confirmed : ManipulationResultType.Canceled;
                VendingMachinesEventSource.Log.Info($"{GetName}: waiting for confirm/cancel with result: {result}");
                return result;
            }
            finally
            {
                _processingOrder = null;
                _waitingForConfirmCancel = false;
                _isWaiting = false;
            }
        }

        public void ClearOpenings(string address)
        {
            // The do-while always sends at least one cancel, then repeats while the machine keeps
            // answering without an error reply.
            do
            {
                // clear confirmed action with all stuffs of each openings
                VendingMachinesEventSource.Log.Info(GetName + ": trying to clean opening '" + address + "'");
                CancelAction(address, 1000);
            }
            while (!_kb.IsErrorResponse(TcpResponses) && !string.IsNullOrEmpty(Responses));
        }

        public void PickTray(string address, int trayId, string trayName, int quantity, LaserLightPosition lightPosition, int mPosition, int mPosition2, string orderId, string description)
        {
            _kb.CODE = 0;
            _kb.ADDR = address;
            _kb.TRAY = trayId;
            _kb.ART = trayName;
            _kb.DESC = description;
            _kb.ORDER = orderId;
            _kb.QUANT = quantity;
            _kb.TICTEXT = trayName;
            _kb.MPOS = mPosition;
            _kb.MPOS2 = mPosition2;

            // Without a light position, LIGHTX and LIGHTY keep their values from the previous
            // command.
            if (lightPosition != null)
            {
                _kb.LIGHTX = lightPosition.LightX;
                _kb.LIGHTY = lightPosition.LightY;
            }

            // Only a pick or a return advances the host id; the wait loop's expected replies are
            // computed from this new id.
            _command = _kb.Build(_hostID.GetNext());
            VendingMachinesEventSource.Log.Info(GetName + ": pick tray request with command '" + _command.Trim() + "'");

            // Asynchronous action - confirm later by machine
            SendMovingCommand();
            VendingMachinesEventSource.Log.Info(GetName + ": pick tray confirmed with response " + Responses);

            // Marks the tray as awaiting confirm or cancel only when the reply echoes this command
            // under code 203.
            if (IsTrayArrivedResponseCorrent())
            {
                _waitingForConfirmCancel = true;
            }

            if (!CanCancel)
            {
                // This snapshot is what the wait loop restores when an on-machine cancel is
                // refused.
                SaveState("pick");
            }
        }

        public void ShowLocation(LaserLightPosition lightPos = null, 
                                 int? mPosition = null, 
                                 int? mPosition2 = null, 
                                 string addr = null, 
                                 string description = null)
        {
            _kb.CODE = 0;
            // Null or blank arguments keep the builder's previous values, except DESC, which is
            // always overwritten; TICTEXT mirrors the resulting ART.
            _kb.ART = string.IsNullOrWhiteSpace(addr) ? _kb.ART : addr;
            _kb.DESC = description;
            _kb.TICTEXT = _kb.ART;
            _kb.MPOS = mPosition ?? _kb.MPOS;
            _kb.MPOS2 = mPosition2 ?? _kb.MPOS2;
            if (lightPos != null)
            {
                _kb.LIGHTX = lightPos.LightX;
                _kb.LIGHTY = lightPos.LightY;
            }

            // Nothing is sent here: the wait loop picks up the flag and sends the location, so
            // without a running wait the change stays pending.
            _changeLocationInfo = true;
        }

        private void ShowLocationInternal()
        {
            // Reuses the current id, so replies to the re-shown location still match the expected
            // replies of the running wait.
            _command = _kb.Build(_hostID.Current);
            VendingMachinesEventSource.Log.Info(GetName + ": show location request with command '" + _command.Trim() + "'");
            SendInternal(_command, 0, forceLocationChange: true);
            VendingMachinesEventSource.Log.Info(GetName + ": show location confirmed with response " + Responses);
            _changeLocationInfo = false;
        }

        public void WaitShowLocationFinished()
        {
            // Gives up after about 20 s (100 × 200 ms) and returns without saying whether the
            // location was shown.
            var waitSomceTimes = 100;
            while (_changeLocationInfo)
            {
                Thread.Sleep(200);
                if (--waitSomceTimes <= 0)
                {
                    break;
                }
            }
        }

        public bool ReturnTray(string address)
        {
            // Waits up to about 20 s (100 × 200 ms) for a running WaitForConfirmOrCancel to end
            // before building a new command.
            int times = 100;
            while (_isWaiting)
            {
                Thread.Sleep(200);
                if (--times <= 0)
                {
                    break;
                }
            }

            if (string.IsNullOrWhiteSpace(address) && string.IsNullOrWhiteSpace(_kb.ADDR))
            {
                VendingMachinesEventSource.Log.Info(GetName + ": no address available in return tray request");
                return false;
            }

            // SetDefaults resets the builder, so only the address is applied before building.
            _kb.SetDefaults();
            _kb.ADDR = string.IsNullOrWhiteSpace(address) ? _kb.ADDR : address;

            _command = _kb.Build(_hostID.GetNext());
            VendingMachinesEventSource.Log.Info(GetName + ": return tray request with command '" + _command.Trim() + "'");

            // Asynchronous action - confirm later by machine
            SendMovingCommand();
            VendingMachinesEventSource.Log.Info(GetName + ": return tray confirmed with response " + Responses);

            // Returns true once the command has been sent, whatever the reply.
            return true;
        }

        public void ConfirmAction(string address)
        {
            // Waits for any moving command that is still sending, then does nothing unless a tray
            // awaits confirmation and the last replies hold no error.
            WaitOnMoveFinished();
            if (!_waitingForConfirmCancel)
            {
                return;
            }

            if (_kb.IsErrorResponse(TcpResponses))
            {
                return;
            }

            // Cleared before sending, so a second call does not send code 50 again.
            _waitingForConfirmCancel = false;

            _kb.SetDefaults();
            _kb.ADDR = string.IsNullOrWhiteSpace(address) ? _kb.ADDR : address;
            _kb.CODE = 50;
            _command = _kb.Build(_hostID.Current);
            VendingMachinesEventSource.Log.Info(GetName + ": confirmation request with command '" + _command.Trim() + "'");

            SendInternal(_command, 0, forceLocationChange: true);
            VendingMachinesEventSource.Log.Info(GetName + ": confirm request confirmed with response " + Responses);
        }

        /// <summary>
        /// Uses the address exactly as given; the timeout is passed through to SendInternal, and
        /// ClearOpenings passes 1000.
        /// </summary>
        public void CancelAction(string address, int timeout = 0)
        {
            _waitingForConfirmCancel = false;

            _kb.SetDefaults();
            _kb.ADDR = address;
            _kb.CODE = 53;
            _command = _kb.Build(_hostID.Current);
            VendingMachinesEventSource.Log.Info(GetName + ": cancel request with command '" + _command.Trim() + "'");
            SendInternal(_command, timeout, forceLocationChange: true);
            VendingMachinesEventSource.Log.Info(GetName + ": cancel request confirmed with response " + Responses);
        }
        #endregion

        #region -- Alive Message ------

        private void SendAliveMessage(string address)
        {
            // The alive command comes from its own builder, so _kb's fields and _command are
            // untouched and a pending location or pick stays intact.
            var aliveCommand = KardexCommandBuilder.GetNewAlive(address);
            var command = aliveCommand.Build(_hostID.Current);

            VendingMachinesEventSource.Log.Info(GetName + ": alive request with command '" + command.Trim() + "'");
            SendInternal(command, 0, forceLocationChange: false);
        }

        public string ProcessingOrder
        {
            get { return _processingOrder; }
        }

        public void StopKeepAlive()
        {
            _keepAlliveAllowed = false;
        }
        #endregion

        #region -- Moving state ------

        /// <summary>
        /// The finally block clears the flag even if the send throws, so WaitOnMoveFinished does
        /// not wait its full limit.
        /// </summary>
        private void SendMovingCommand()
        {
            try
            {
                _machineIsMoving = true;
                SendInternal(_command, 0, forceLocationChange: true);
            }
            finally
            {
                _machineIsMoving = false;
            }
        }

        public bool IsWaitingOnConfirmCancel
        {
            get { return _waitingForConfirmCancel; }
        }

        private void WaitOnMoveFinished()
        {
            // Waits at most about 60 s (300 × 200 ms), then returns even if a send is still
            // running.
            var maxTimes = 300;
            while (_machineIsMoving)
            {
                Thread.Sleep(200);
                if (--maxTimes <= 0)
                {
                    return;
                }
            }
        }
        #endregion

        #region -- Save/Restore State ------
        /// <summary>
        /// The name keys the snapshot: PickTray and the wait loop use "pick", while the location
        /// change in the wait loop uses the unnamed one.
        /// </summary>
        public void SaveState(string name = null)
        {
            _kb.Save(name);
        }

        public void RestoreState(string name = null)
        {
            _kb.Restore(name);
        }
        #endregion

        public void Reconnect()
        {
            // Leaves the connection in place while a tray awaits confirm or cancel; otherwise it
            // tears the connection down through TCPDispose.
            if (_waitingForConfirmCancel)
            {
                return;
            }

            TCPDispose();
        }

        public void Dispose()
        {
            // Unlike Reconnect, this tears the connection down regardless of any pending confirm
            // or cancel.
            TCPDispose();
        }
    }
}
