/*
 * Drives an AutoCrib VX1000 machine over the TCP base class by sending short text commands through
 * SendInternal and then checking the shared Responses object for expected codes. The plain command
 * methods (RCS, RDS, RSA, CAL, TST, LON, LOF and others) only send. Calibrate, FET and
 * IsDoorClosed read whatever Responses holds from the most recent send, so each check must come
 * right after the command whose reply it reads. Commands go to the device unchanged, and replies
 * are decoded as UTF-8.
 */
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class AutoCribVX1000 : AutoCribTCPBase, IDoorStatusSource, IDisposable
    {
        /// <summary>
        /// Template for a calibration reply that callers fill by replacing PART with L or S1. For
        /// the large platter this gives "L\s*c1(.|\n)*": the platter code, optional whitespace, c1,
        /// then anything.
        /// </summary>
        private const string CheckCalibrationPattern = "PART\\s*c1(.|\\n)*";

        /// <summary>
        /// Number of failed RSA checks allowed per platter before Calibrate gives up; the trace is
        /// in Calibrate.
        /// </summary>
        private const int CalibrationTries = 5;

        /// <summary>
        /// Move-complete code that FET requires before it looks at door or calibration codes.
        /// </summary>
        private readonly string[] CodesMoveComplete = new[] { "MC" };

        protected override string GetName => "AutoCribVX1000";

        /// <summary>
        /// Gives the base class the VX1000 reply checker and creates the Responses object that
        /// every method here reads after a send.
        /// </summary>
        public AutoCribVX1000() : base(new VX1000ResponseCheck())
        {
            _commands = new AutoCribCommands();
            Responses = new MachineResponses();
        }

        public void CAL(Platters platter)
        {
            // Only the two platters are accepted, and the check throws before anything is sent.
            if (platter != Platters.LargePlatter && platter != Platters.SmallPlatter)
                throw new Exception(GetName + ": Invalid platter.");

            // Large maps to "L" and small to "S1", so the command sent is "CAL L" or "CAL S1".
            string s_platter = (platter == Platters.LargePlatter) ? "L" : "S1";

            string data = $"CAL {s_platter}";

            SendInternal(data, 30000);
        }

        /// <summary>
        /// Returns failed=false with no message when the RCS reply has the CC code, which skips
        /// calibration, or when both platters pass. Otherwise it returns failed=true with a reason.
        /// The door must be confirmed closed before any CAL is sent.
        /// </summary>
        public (bool failed, string message) Calibrate()
        {
            // Check RCS
            this.RCS();
            if (Responses.CheckForCodes(new[] { "RCS-CC" }))
            {
                return (false, null);
            }

            // Check door status
            this.RDS();
            // Only the exact RDS-DC-OK code counts as closed, so an open door and a missing or
            // different reply are both reported as an open door.
            if (!Responses.CheckForCodes(new[] { "RDS-DC-OK" })) // Codes: DC - Door closed, DO - Door open
            {
                return (true, "Front door is opened");
            }

            // Now we know that door is closed and we can calibrate
            var counter = CalibrationTries;

            this.RSA();
            // Each platter gets one check of the latest RSA reply plus up to four CAL/RSA rounds.
            // The counter drops 5→4→3→2→1 as CAL is resent, and the fifth failed check takes it to
            // 0 and returns the error. No retry is logged on the first pass because the counter
            // still equals CalibrationTries.
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "L")))
            {
                if (counter < CalibrationTries)
                {
                    VendingMachinesEventSource.Log.Info($"{GetName}: calibration retry for Large Platter (L)");
                }

                if (--counter == 0)
                {
                    return (true, "Error when calibrating Large Platter");
                }

                this.CAL(Platters.LargePlatter);
                this.RSA();
            }

            counter = CalibrationTries;
            // No new RSA is sent before this loop, so the small platter is first checked against
            // the RSA reply that ended the large platter loop.
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S1")))
            {
                if (counter < CalibrationTries)
                {
                    VendingMachinesEventSource.Log.Info($"{GetName}: calibration retry for Small Platter (S1)");
                }

                if (--counter == 0)
                {
                    return (true, "Error when calibrating Small Platter");
                }

                this.CAL(Platters.SmallPlatter);
                this.RSA();
            }

            return (false, null);
        }

        /// <summary>
        /// Builds "FET 1{stack}{bin} {baffle}" from the values VX1000Parser derives and sends it.
        /// It returns MoveError unless the MC code is present; only after that are door and
        /// calibration codes checked.
        /// </summary>
        public FETResult FET(int module, int position, int width)
        {
            // Covers carousel WX spiral logic
            var stack = VX1000Parser.ModuleToStack(module);
            var bin = VX1000Parser.PositionToBin(module, position, width);
            var baffleSize = VX1000Parser.WidthToBaffle(width);
            var data = $"{"FET"} 1{stack}{bin} {baffleSize}";

            // Send FET command (move bin to hatch)
            this.SendInternal(data, 15000);
            if (!Responses.CheckForCodes(CodesMoveComplete))
            {
                return FETResult.MoveError;
            }

            return this.CheckFETResponses();
        }

        private FETResult CheckFETResponses()
        {
            // An open-door code takes precedence over any calibration problem in the same reply.
            if (Responses.CheckForCodes(new[] { "DO-OK" }))
            {
                return FETResult.DoorOpenedError;
            }

            // For each reply line that starts with a platter code and whitespace, that platter's
            // calibration pattern must appear in the responses, or the fetch counts as a
            // calibration error. A reply with no such lines passes.
            foreach (string sLine in Responses.GetLines().Where(x => Regex.IsMatch(x, @"^(L|S1)\s+")))
            {
                if (Regex.IsMatch(sLine, @"^L\s+") && !Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "L")))
                {
                    return FETResult.CalibrationError;
                }

                if (Regex.IsMatch(sLine, @"^S1\s+") && !Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S1")))
                {
                    return FETResult.CalibrationError;
                }
            }

            return FETResult.Success;
        }

        public void LON(int position)
        {
            // Clamps the position to 1..15 and pads it to two digits, so 7 sends "LON 07" and 20
            // sends "LON 15".
            if (position < 1)
                position = 1;
            if (position > 15)
                position = 15;

            var data = $"{"LON"} {position.ToString().PadLeft(2, '0')}";

            SendInternal(data, 500);
        }

        public void LOF()
        {
            var data = "LOF";

            SendInternal(data, 0);
        }

        public void RCS()
        {
            var data = "RCS";

            SendInternal(data, 4000);
        }

        public void RDS()
        {
            var data = "RDS";

            SendInternal(data, 1000);
        }

        public void RSA()
        {
            var data = "RSA";

            SendInternal(data, 4000);
        }

        public void ROSL()
        {
            //One rotation to the last bin.
            var data = $"{"ROS"} {"L"}";

            SendInternal(data, 2000);
        }

        public void RVN()
        {
            var data = "RVN";

            SendInternal(data, 2000);
        }

        public void TST(Platters platter)
        {
            if (platter != Platters.LargePlatter && platter != Platters.SmallPlatter)
                throw new Exception(GetName + ": Invalid platter.");

            string s_platter = (platter == Platters.LargePlatter) ? "L" : "S1";

            string data = $"{"TST"} {s_platter}";

            SendInternal(data, 10000);
        }

        /// <summary>
        /// Looks for the DC code, not the full RDS-DC-OK code that Calibrate requires.
        /// </summary>
        public bool IsDoorClosed()
        {
            this.RDS();

            return Responses.CheckForCodes(new[] { "DC" });
        }

        public void Dispose()
        {
            this.TCPDispose();
        }

        /// <summary>
        /// Commands are sent as-is, with no framing added here.
        /// </summary>
        public string CompileForDevice(string command)
        {
            return command;
        }

        /// <summary>
        /// Only the first length bytes of the buffer are decoded.
        /// </summary>
        public string DecompileFromDevice(byte[] response, int length)
        {
            return Encoding.UTF8.GetString(response, 0, length);
        }
    }
}
