/*
 * Waits for a vending module to reach a wanted status, using three sources: the shared monitor
 * state in ControlSocketHandler.Instance, state polls sent over a TCPAgent, and pushed state
 * events that cut a wait short. UpdateState uses the monitor data while it is under 20 seconds old
 * and polls otherwise. Each valid response becomes a new StatusRec for this serial number, stored
 * as LastStatus and written back into the monitor state. The WaitFor* methods log and pass a
 * predicate to WaitForStatus. WaitForStatus loops until the predicate holds, a command error ends
 * it, the deadline passes or the token is cancelled.
 */
using System;
using System.Threading;

using Eldatix.TorvaNia.VendingMachines.CrossCutting;

using ControlState = TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket.ControlSocketHandler;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    using Protocol;

    internal class StatusRecHelper : IDisposable
    {
        private readonly string _name;
        private readonly TbDataRoot _stateCommand;
        private readonly long _serialNo;
        /// <summary>
        /// Auto-reset: each Set releases one WaitOne in WaitForStatus. A Set with no waiter stays
        /// signalled until the next WaitOne, which then returns at once.
        /// </summary>
        private readonly AutoResetEvent _eventReceived = new AutoResetEvent(false);

        public StatusRecHelper(string name, TbDataRoot stateCommand, long serialNumber)
        {
            _name = name;
            _stateCommand = stateCommand;
            _serialNo = serialNumber;
            LastStatus = new StatusRec(_serialNo);
        }

        public void Dispose()
        {
            _eventReceived.Dispose();
        }

        public StatusRec LastStatus { get; private set; }

        /// <summary>
        /// Only a valid "state" response replaces LastStatus and wakes a waiting loop.
        /// </summary>
        public void HandleEventReceived(StateResponseContent stateEvent)
        {
            VendingMachinesEventSource.Log.Info($"{_name}: status change event received");
            if (SetLastStatusIfValid(stateEvent.Root))
            {
                _eventReceived.Set();
            }
        }

        /// <summary>
        /// attemptAction runs before every OK check, and ctx.Attempt counts the completed polls, so
        /// callers can act between polls.
        /// </summary>
        public bool WaitForStatusOK(int timeout, string forOperation, TCPAgent tcp, Action<WaitContext> attemptAction = null, bool allowSleepState = false, bool ignoreCmdErr = true, CancellationToken token = default(CancellationToken))
        {
            VendingMachinesEventSource.Log.Info($"{_name}: waiting for ok status, operation: {forOperation}, timeout: {timeout}s");
            return WaitForStatus(timeout, tcp, ctx =>
            {
                attemptAction?.Invoke(ctx);
                return ctx.LastStatus.IsOKState(allowSleepState);
            }, ignoreCmdErr: ignoreCmdErr, token: token);
        }

        public bool WaitForSpecificStatus(int state, int timeout, string forOperation, TCPAgent tcp, bool ignoreCmdErr = true)
        {
            return WaitForSpecificStatus(timeout, $"== {state}, operation: {forOperation}", tcp, status => status == state, ignoreCmdErr);
        }

        public bool WaitForSpecificStatus(int timeout, string infoLog, TCPAgent tcp, Func<int, bool> statusPredicate, bool ignoreCmdErr = true, CancellationToken token = default(CancellationToken))
        {
            VendingMachinesEventSource.Log.Info($"{_name}: waiting for status {infoLog}, timeout: {timeout}s");
            return WaitForStatus(timeout, tcp, ctx => statusPredicate.Invoke(ctx.LastStatus.State), ignoreCmdErr: ignoreCmdErr, token: token);
        }

        /// <summary>
        /// The logged timeout is scaled the same way WaitForStatus scales it; ignoreCmdErr keeps
        /// its default of true here.
        /// </summary>
        public bool WaitForIssueState(int timeout, string infoLog, TCPAgent tcp, Func<int, bool> dispensingStepPredicate, int waitDelay = 1000)
        {
            VendingMachinesEventSource.Log.Info($"{_name}: waiting for dispensing step {infoLog}, timeout: {timeout * (1000 / waitDelay)}s");
            return WaitForStatus(timeout, tcp, ctx => dispensingStepPredicate.Invoke(ctx.LastStatus.DispensingStep), waitDelay);
        }

        public bool WaitForStatus(
            int timeout,
            TCPAgent tcp,
            Func<WaitContext, bool> statusCheck,
            int waitDelay = 1000,
            bool ignoreCmdErr = true,
            CancellationToken token = default(CancellationToken))
        {
            // The timeout is in seconds at a 1000 ms delay and is scaled by the integer factor
            // 1000 / waitDelay; for example, timeout 10 with waitDelay 500 gives a 20-second
            // deadline.
            timeout *= 1000 / waitDelay;

            var ctx = new WaitContext(this) { Timeout = DateTimeOffset.UtcNow.AddSeconds(timeout) };

            UpdateState(tcp);

            while (!token.IsCancellationRequested)
            {
                // The lifted comparison is false when Data is null, so the error check is skipped
                // until matching content has been parsed. With ignoreCmdErr, the error is logged
                // on every pass while it persists and the loop goes on; otherwise the wait returns
                // false.
                if (LastStatus.Data?.CmdErr > (int)Commands.ModuleCommandReturn.OperationSuccessful)
                {
                    if (ignoreCmdErr)
                    {
                        string commandError;
                        switch (LastStatus.Data.CmdErr)
                        {
                            case -13:
                            case -10:
                                commandError = "Measurement error";
                                break;
                            case 5:
                                commandError = "Drive failure, e.g. timeout on the axis start/stop expires";
                                break;
                            case 13:
                                commandError = "Safety stop of movement (manually)";
                                break;
                            case 15:
                                commandError = "Incorrect control parameter (Most often a command to disconnect the machine/device)";
                                break;
                            default:
                                commandError = "unknown machine command error";
                                break;
                        }

                        VendingMachinesEventSource.Log.Info(
                            $"{_name}: machine returned command error {LastStatus.Data.CmdErr} - {commandError}. Command error ignored.");
                    }
                    else
                    {
                        VendingMachinesEventSource.Log.Info($"{_name}: machine returned command error {LastStatus.Data.CmdErr}. Exiting wait loop.");
                        return false;
                    }
                }

                // The predicate is checked before the deadline, so a status that matches on the
                // last poll still returns true.
                if (statusCheck(ctx))
                {
                    return true;
                }

                if (DateTimeOffset.UtcNow > ctx.Timeout)
                {
                    return false;
                }

                // Sleeps up to waitDelay ms, or less when HandleEventReceived signals a new state.
                _eventReceived.WaitOne(waitDelay);

                if (token.IsCancellationRequested)
                {
                    return false;
                }

                UpdateState(tcp);

                ctx.Attempt++;

                VendingMachinesEventSource.Log.Info($"{_name} State: {LastStatus} ({ctx.Attempt})");
            }

            return false;
        }

        /// <summary>
        /// Recovery starts only for an UnSpecified state: HOME is sent, a fixed 5 s pause follows,
        /// then up to 25 s of waiting for OK. The result is false only if the state is still
        /// UnSpecified. The WaitForStatusOK result is not used, so any other state returns true.
        /// </summary>
        public bool CheckInterruptionStates(TCPAgent tcp, CommandBuilder commandBuilder)
        {
            UpdateState(tcp);
            if (LastStatus.State == (int)Commands.ModuleStateCmd.UnSpecified)
            {
                VendingMachinesEventSource.Log.Info($"{_name}: invalid machine state is detected: {LastStatus}");
                VendingMachinesEventSource.Log.Info($"{_name}: starting INIT command ...");
                tcp.Send(commandBuilder.CommandHOME());

                Thread.Sleep(5000);

                WaitForStatusOK(25, "HOME", tcp);

                if (LastStatus.State == (int)Commands.ModuleStateCmd.UnSpecified)
                {
                    return false;
                }
            }

            return true;
        }

        public void UpdateState(TCPAgent tcp)
        {
            var monitorState = ControlState.Instance.State;

            // Missing monitor data, or data older than 20 seconds, is not reused; a state command
            // is sent instead, and a null tcp then throws.
            var eventOutdated = monitorState.ObservedOn.AddSeconds(20) < DateTimeOffset.Now;
            if (monitorState.Data == null || eventOutdated)
            {
                if (tcp == null)
                {
                    throw new Exception($"{_name}: TCP connection is not opened.");
                }

                SetLastStatusIfValid(tcp.Send(_stateCommand));
            }
            else
            {
                // The reference comparison avoids re-parsing the same response object on every
                // pass.
                if (!ReferenceEquals(monitorState.Data, LastStatus.DataRoot))
                {
                    SetLastStatusIfValid(monitorState.Data);
                }
            }
        }

        /// <summary>
        /// Invalid or null responses are logged and ignored, so LastStatus keeps its previous
        /// value. A valid one is fully parsed into a new record before LastStatus is swapped.
        /// </summary>
        private bool SetLastStatusIfValid(TbDataRoot stateResponse)
        {
            if (!StatusRec.IsStateValid(stateResponse))
            {
                VendingMachinesEventSource.Log.Verbose($"{_name}: invalid state '{stateResponse?.Type.Value}'.");
                return false;
            }

            var lastStatus = new StatusRec(_serialNo);
            lastStatus.ParseFromResponse(stateResponse);
            VendingMachinesEventSource.Log.Verbose($"{_name}: setting state: {lastStatus}.");
            LastStatus = lastStatus;
            // Stored as the shared monitor data so later UpdateState calls can reuse it instead of
            // polling.
            ControlState.Instance.State.Data = stateResponse;

            return true;
        }

        /// <summary>
        /// Passed to the wait predicates. LastStatus reads the owner's current record, so it
        /// reflects each UpdateState, and Timeout is the UTC deadline.
        /// </summary>
        public class WaitContext
        {
            private readonly StatusRecHelper _owner;

            public WaitContext(StatusRecHelper owner)
            {
                _owner = owner;
            }

            public int Attempt { get; set; }

            public StatusRec LastStatus => _owner.LastStatus;

            public DateTimeOffset Timeout { get; set; }
        }
    }
}
