/*
 * Polls a machine over a TCPAgent by sending a fixed state command, and keeps the last valid
 * parsed reply in StatusLast. The wait methods repeat this poll until a status or dispensing step
 * appears, or until a countdown runs out. GetState is the only place that replaces StatusLast, and
 * it does so only for replies that pass IsStateValid, so an invalid reply leaves the previous
 * record in place. On their successful paths the public waits pause with ASK200Sync.WaitMin before
 * and after polling.
 */
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    class ASK200StatusRecHelper
    {
        private readonly string _name;
        private readonly string _stateCommand;

        /// <summary>
        /// Starts as an empty record with State and DispensingStep at -1.
        /// </summary>
        public ASK200StatusRec StatusLast { get; set; }

        public ASK200StatusRecHelper(string name, string stateCommand)
        {
            _name = name;
            _stateCommand = stateCommand;
            StatusLast = new ASK200StatusRec();
        }

        /// <summary>
        /// The test is a substring search on the raw reply, so status 1 also matches "&lt;RS&gt;12"
        /// or any later field beginning with 1. The timeout is counted as one-second polls.
        /// </summary>
        public bool WaitForSpecificStatus(int status, int timeout, string forOperation, TCPAgent tcp)
        {
            ASK200Sync.WaitMin();

            VendingMachinesEventSource.Log.Info($"{_name}: waiting for status: {status}, operation: {forOperation}, timeout: {timeout}s");
            int start = timeout;

            var stateResponse = GetState(tcp);
            while (!stateResponse.Contains($"<RS>{status}"))
            {
                // Post-decrement: with timeout 3 there are three more polls after the first, and
                // the fourth check returns false, about three seconds later.
                if (timeout-- <= 0)
                    return false;

                Thread.Sleep(1000);
                stateResponse = GetState(tcp);

                VendingMachinesEventSource.Log.Info($"{_name} State: {stateResponse} ({start - timeout})");
            }

            ASK200Sync.WaitMin();
            return true;
        }

        /// <summary>
        /// Checks the parsed StatusLast.DispensingStep rather than the raw reply, so an invalid
        /// reply repeats the check against the previous record.
        /// </summary>
        public bool WaitForIssueState(int timeout, TCPAgent tcp, int[] dispensingSteps, int waitDelay = 1000)
        {
            ASK200Sync.WaitMin();

            // Converts seconds into a poll count: timeout 10 with waitDelay 500 gives 20 polls;
            // integer division gives 0 when waitDelay exceeds timeout*1000.
            timeout = timeout * 1000 / waitDelay;
            VendingMachinesEventSource.Log.Info($"{_name}: waiting for dispensing statuses {string.Join(", ", dispensingSteps.Select(x => x.ToString()))}, timeout: {timeout}s");
            int start = timeout;

            var stateResponse = GetState(tcp);

            while (!dispensingSteps.Contains(StatusLast.DispensingStep))
            {
                if (timeout-- <= 0)
                    return false;

                Thread.Sleep(waitDelay);
                stateResponse = GetState(tcp);

                VendingMachinesEventSource.Log.Info($"{_name} State: {stateResponse} ({start - timeout})");
            }

            ASK200Sync.WaitMin();
            return true;
        }

        /// <summary>
        /// Returns true if no interruption is found, or if one INIT followed by a 5-second wait
        /// clears it; it returns false if the interruption is still present and makes no second
        /// attempt.
        /// </summary>
        public bool CheckInterruptionStates(TCPAgent tcp, ASK200CommandBuilder commandBuilder)
        {
            ASK200Sync.WaitMin();

            var stateResponse = GetState(tcp);

            if (commandBuilder.CheckState_Interruption(stateResponse))
            {
                VendingMachinesEventSource.Log.Info($"{_name}: invalid machine state is detected: {StatusLast}");

                VendingMachinesEventSource.Log.Info($"{_name}: starting INIT command ...");

                tcp.Send(commandBuilder.CommandINIT());
                Thread.Sleep(5000);

                stateResponse = GetState(tcp);
                if (commandBuilder.CheckState_Interruption(stateResponse))
                    return false;
            }

            ASK200Sync.WaitMin();
            return true;
        }

        /// <summary>
        /// Returns the raw reply even when it is invalid, so callers can log or inspect it.
        /// </summary>
        public string GetState(TCPAgent tcp)
        {
            if (tcp == null)
                throw new System.Exception($"{_name}: TCP connection is not opened.");

            var stateResponse = tcp.Send(_stateCommand);

            var statusRec = new ASK200StatusRec();

            if (!ASK200StatusRec.IsStateValid(stateResponse))
            {
                VendingMachinesEventSource.Log.Verbose($"{_name}: invalid state '{stateResponse}'.");
            }
            else
            {
                statusRec.ParseFromResponse(stateResponse);

                // Logs only when State, D1 or D2 differ from the previous record.
                if (!ASK200StatusRecEqualityComparer.Instance.Equals(statusRec, StatusLast))
                    VendingMachinesEventSource.Log.Verbose($"{_name}: state changed to '{statusRec}'.");

                StatusLast = statusRec;
            }

            return stateResponse;
        }
    }
}
