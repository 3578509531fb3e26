/*
 * Drives one lift bay over the TCP base class. Each operation takes a fresh id from
 * RequestIdGenerator, builds the line with the CommandBuilder held in _kb, sends it through
 * SendInternal, and reads the replies from Responses or ResponsesText. The display and laser share
 * a pattern: one failed reply to a display or laser on/off command clears that device's flag.
 * After that, later calls for the device return without sending anything. Confirmation works by
 * polling: WaitForConfirmOrCancel loops until another caller sets IsConfirmed or the token is
 * cancelled.
 */
using System;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    internal class ModulaLift : TCPBase, IDisposable
    {
        private RequestIdGenerator _requestID;
        protected override string GetName { get; } = "ModulaLift";
        public bool IsConfirmed { get; set; }
        /// <summary>
        /// MachineNo and BayNo pass straight through to the builder, so a change alters the prefix
        /// of every later command.
        /// </summary>
        public int MachineNo
        {
            get
            {
                return _kb.MachineNo;
            }
            set
            {
                _kb.MachineNo = value;
            }
        }
        public int BayNo
        {
            get
            {
                return _kb.BayNo;
            }
            set
            {
                _kb.BayNo = value;
            }
        }

        /// <summary>
        /// Only DisplayText and LaserOnOff change these flags. Nothing in this class sets them back
        /// to true, so once cleared the device stays skipped for the life of the object.
        /// </summary>
        private bool _isLaserAvailable = true;
        private bool _isDisplayAvailable = true;

        /// <summary>
        /// CALL, RETURN and LASER_GO all use this fixed position.
        /// </summary>
        private int _position = 1;  // for one position

        public ModulaLift() : base()
        {
            _kb = new CommandBuilder();
            _requestID = new RequestIdGenerator();
        }
        
        public CommandResponse PickTray(int trayNo)
        {
            var cmd = _kb.CallCmd(trayNo, _position, _requestID.GetNext());
            SendMachineCommand(cmd);
            // The whole ResponsesText is parsed as a single response.
            return new CommandResponse(ResponsesText);
        }

        public void ReturnTray()
        {
            var cmd = _kb.ReturnCmd(_position, _requestID.GetNext());
            SendMachineCommand(cmd);
        }

        public ManipulationResultType WaitForConfirmOrCancel(CancellationTokenSource tokenSource)
        {
            // IsConfirmed is cleared on entry so that an earlier confirmation is not counted. The
            // flag is checked every 500 ms, and cancellation is tested first, so it wins if both
            // are set. With a null token source, only a confirmation ends the loop.
            IsConfirmed = false;
            TimeIntervalCheck log = new TimeIntervalCheck();
            while (true)
            {
                if (tokenSource?.IsCancellationRequested == true)
                {
                    VendingMachinesEventSource.Log.Info(GetName + ": waiting for confirm/cancel with result: CANCELLED BY SFI");
                    return ManipulationResultType.Canceled;
                }
                if (IsConfirmed)
                {
                    IsConfirmed = false;
                    VendingMachinesEventSource.Log.Info(GetName + ": waiting for confirm/cancel with result: CONFIRMERD BY SFI");
                    return ManipulationResultType.Confirmed;
                }
                if (log.IsInSecond(5))
                {
                    VendingMachinesEventSource.Log.Info(GetName + ": waiting for confirm/cancel");
                }
                Thread.Sleep(500);
            }
        }

        public bool IsRequiredTray(int trayNo, int machineTrayNo)
        {
            // Example: MachineNo 1 and trayNo 5 match a machine tray number of 1005.
            return machineTrayNo == GetMachineTrayNo(trayNo);
        }

        public CommandStatusResponse GetStatus()
        {
            var requestId = _requestID.GetNext();
            var cmd = _kb.StatusCmd(requestId);
            // SendInternal is called directly here, so only the response is logged and the command
            // is not. Because IsStatusWithId also accepts a reply with no id, the first such reply
            // is returned, and IsError reports true for it. If no reply matches, the method
            // returns null.
            SendInternal(cmd, 0);
            VendingMachinesEventSource.Log.Info(GetName + ": command response " + ResponsesText);
            foreach (var response in Responses)
            {
                CommandStatusResponse responseStatus = new CommandStatusResponse(response);
                if (responseStatus.IsStatusWithId(requestId))
                {
                    return responseStatus;
                }
            }
            return null;
        }

        public void DisplayText(string message, PickLocation location = null)
        {
            if (!_isDisplayAvailable)
            {
                return;
            }
            try
            {
                var calculator = new DisplayColumnCalculator(location);
                // The calculator is built even for a blank message, but a blank message only
                // clears the display.
                var cmd = string.IsNullOrWhiteSpace(message) ? _kb.DisplayClearCmd(_requestID.GetNext()) :
                    _kb.DisplayShowCmd(calculator.TrimMessage(message), calculator.Column, calculator.ShowArrow, _requestID.GetNext());
                SendMachineCommand(cmd);
                // Current is the id that GetNext produced just above.
                _isDisplayAvailable = CheckResponseSuccessful(_requestID.Current);
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName}: DisplayText failure: {e}");
            }
        }

        public void LaserOnOff(bool turnOn = true)
        {
            if (!_isLaserAvailable)
            {
                return;
            }
            try
            {
                // Only the chosen branch runs, so exactly one id is consumed.
                var cmd = turnOn ? _kb.LaserOnCmd(_requestID.GetNext()) : _kb.LaserOffCmd(_requestID.GetNext());
                SendMachineCommand(cmd);
                _isLaserAvailable = CheckResponseSuccessful(_requestID.Current);
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName}: LaserOnOff failure: {e}");
            }
        }

        public void LaserGo(int posX, int posY)
        {
            if (!_isLaserAvailable)
            {
                return;
            }
            try
            {
                var cmd = _kb.LaserGoCmd(_position, posX, posY, _requestID.GetNext());
                SendMachineCommand(cmd);
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName}: LaserGo failure: {e}");
            }
        }

        public void LaserHome()
        {
            if (!_isLaserAvailable)
            {
                return;
            }
            try
            {
                var cmd = _kb.LaserHomeCmd(_requestID.GetNext());
                SendMachineCommand(cmd);
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName}: LaserHome failure: {e}");
            }
        }

        public void LedBarOn(PickLocation location)
        {
            if (location == null)
            {
                return;
            }
            try
            {
                // Location values are divided by 10 to get the LED position, then half the item
                // width is added. Example: X 305 and DimensionX 120 give 30 + 6 = 36. An X of 0 or
                // less starts from 1.
                int pos = location.X <= 0 ? 1 : location.X / 10;
                pos += (location.DimensionX / 10) / 2;
                var cmd = _kb.LedBarLight(pos, 0, 0, _requestID.GetNext());
                SendMachineCommand(cmd);
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName}: LedBarOn failure: {e}");
            }
        }

        public void LedBarOff()
        {
            try
            {
                var cmd = _kb.LedBarLightOff(_requestID.GetNext());
                SendMachineCommand(cmd);
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName}: LedBarOff failure: {e}");
            }
        }

        public int GetMachineTrayNo(int trayNo)
        {
            return _kb.GetMachineTrayNo(trayNo);
        }

        private void SendMachineCommand(string command)
        {
            // The command is trimmed only for the log, so the CRLF is still sent.
            VendingMachinesEventSource.Log.Info(GetName + ": command '" + command.Trim() + "'");
            SendInternal(command, 0);
            VendingMachinesEventSource.Log.Info(GetName + ": command response " + ResponsesText);
        }

        /// <summary>
        /// Returns false at the first reply that is an error word or a CALL error, even when that
        /// reply carries another id. It also returns false for a reply with the given id and code
        /// -1; for example, "11|9|LASER_ON|-1" checked against 9 fails. Other replies are skipped.
        /// An empty Responses returns true.
        /// </summary>
        private bool CheckResponseSuccessful(int requestId)
        {
            foreach (var response in Responses)
            {
                CommandResponse responseStatus = new CommandResponse(response);
                if (!responseStatus.IsError())
                {
                    if (responseStatus.RequestId != requestId || responseStatus.ResponseCode != -1)
                    {
                        continue;
                    }
                }
                return false;
            }
            return true;
        }
        #region IDisposable
        /// <summary>
        /// Disposal only calls TCPDispose on the base class.
        /// </summary>
        public void Dispose()
        {
            TCPDispose();
        }
        #endregion
    }
}
