using TorvaNia.VendingMachines.Adapters.AutoCrib;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Eldatix.TorvaNia.VendingMachines.Consts;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    /// <summary>
    /// Wraps the VX500 commands over the shared TCP base. Each command passes its own wait value to
    /// SendInternal.
    /// </summary>
    public class AutoCribVX500 : AutoCribTCPBase, IDoorStatusSource, IDisposable
    {
        private const string CheckCalibrationPattern = "PART\\s*c1(.|\\n)*";
        private const int CalibrationTries = 5;

        protected override string GetName => "AutoCribVX500";
        private readonly string[] CodesMoveComplete = new string[] { "MC" };

        public AutoCribVX500() : base(new VX500ResponseCheck())
        {
            _commands = new AutoCribCommands();
            Responses = new MachineResponses();
        }

        public void CAL(Platters platter)
        {
            // Only L and S1 are accepted.
            if (platter != Platters.LargePlatter && platter != Platters.SmallPlatter)
            {
                throw new Exception($"AutoCribVX500: Invalid platter.");
            }

            string platterParam = platter == Platters.LargePlatter ? "L" : "S1";
            var cmd = $"CAL {platterParam}";
            SendInternal(cmd, 30000);
        }

        /// <summary>
        /// Calibrate the machine.
        /// </summary>
        /// <returns>Return isFalseCalibration=true with an error message if the front door is opened or a platter could not be calibrated.</returns>
        public (bool isFalseCalibration, string errorMessage) Calibrate()
        {
            RCS();
            if (Responses.CheckForCodes(new[] { "RCS-CC" }))
            {
                return (isFalseCalibration: false, errorMessage: null);
            }

            RDS();
            if (!Responses.CheckForCodes(new[] { "RDS-DC-OK" }))
            {
                return (isFalseCalibration: true, errorMessage: "Front door is opened");
            }

            var retries = CalibrationTries;
            // The value returned by the CAL command shows the calibrated parameters. Verify that they are within useable range before proceeding
            RSA();
            // PART is replaced by the platter code. The response must show that code, optional
            // whitespace, then "c1".
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "L")))
            {
                if (retries < CalibrationTries)
                {
                    VendingMachinesEventSource.Log.Info($"{GetName}: calibration retry for Large Platter (L)");
                }
                if (--retries == 0)
                {
                    return (isFalseCalibration: true, errorMessage: "Error when calibrating Large Platter");
                }
                CAL(Platters.LargePlatter);
                RSA();
            }
            // The retry count resets, so the small platter gets its own four attempts.
            retries = CalibrationTries;
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S1")))
            {
                if (retries < CalibrationTries)
                {
                    VendingMachinesEventSource.Log.Info($"{GetName}: calibration retry for Small Platter (S1)");
                }
                if (--retries == 0)
                {
                    return (isFalseCalibration: true, errorMessage: "Error when calibrating Small Platter");
                }
                CAL(Platters.SmallPlatter);
                RSA();
            }

            return (isFalseCalibration: false, errorMessage: null);
        }

        public FETResult FET(int module, int position, int width)
        {
            var stack = VX500Parser.ModuleToStack(module); // M - Stack number

            var bin = VX500Parser.PositionToBin(module, position, width);
            var baffle = VX500Parser.WidthToBaffle(width);

            var cmd = $"FET 1{stack}{bin} {baffle}";
            SendInternal(cmd, 15000);
            // Without MC the result is MoveError, before any other code is examined.
            if (!Responses.CheckForCodes(CodesMoveComplete))
            {
                return FETResult.MoveError;
            }

            return CheckFETResponses();
        }

        /// <summary>
        /// <listheader>
        /// For all FET commands, the AutoCrib will return the MC code when it has completed the fetch operation. Any errors encountered during the operation
        /// will be found by examining the text returned. The following text codes are possible:
        /// <item>P-OT - The requested Must Clear bin is empty.</item>
        /// <item>P-OC - The requested Must Clear bin is occupied.</item>
        /// <item>DO-OK - The door is open.</item>
        /// <item>LI-OK - The location is inhibited. Male location is inhibited or the female location contains an inhibited male.</item>
        /// <item>CAL X-OK - The unit has been calibrated both before and during the operation.</item>
        /// </listheader>
        /// </summary>
        /// <returns>Returns FETResult.</returns>
        private FETResult CheckFETResponses()
        {
            // DO-OK anywhere in the response outranks the calibration checks.
            if (Responses.CheckForCodes(new[] { "DO-OK" }))
            {
                return FETResult.DoorOpenedError;
            }

            // Each L or S1 line triggers a check of that platter's calibration pattern across the
            // whole response.
            var lines = Responses.GetLines().Where(x => Regex.IsMatch(x, "^(L|S1)\\s+"));
            foreach (var line in lines)
            {
                if (Regex.IsMatch(line, "^L\\s+"))
                {
                    if (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "L")))
                    {
                        return FETResult.CalibrationError;
                    }
                }
                if (Regex.IsMatch(line, "^S1\\s+"))
                {
                    if (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S1")))
                    {
                        return FETResult.CalibrationError;
                    }
                }
            }

            return FETResult.Success;
        }

        /// <summary>
        /// This command is used to raise the platter in 3.5" increments
        /// </summary>
        /// <param name="position">A number between 1 and 15, it defines the height of the platter above grade level</param>
        public void LON(int position)
        {
            // Clamped to 1 to 15, so 0 sends 1 and 20 sends 15. The value is sent as two digits,
            // so 7 becomes "LON 07".
            if (position < 1)
            {
                position = 1;
            }
            else if (position > 15)
            {
                position = 15;
            }

            var cmd = $"LON {position.ToString().PadLeft(2, '0')}";
            SendInternal(cmd, 500);
        }

        public void LOF()
        {
            const string cmd = "LOF";
            SendInternal(cmd, 0);
        }

        /// <summary>
        /// Report Client Configuration
        /// </summary>
        public void RCS()
        {
            SendInternal("RCS", 4000);
        }

        public void RDS()
        {
            SendInternal("RDS", 1000);
        }

        public void RSA()
        {
            SendInternal("RSA", 4000);
        }

        public void ROSL()
        {
            var cmd = "ROS L";
            SendInternal(cmd, 2000);
        }

        public void RVN()
        {
            SendInternal("RVN", 2000);
        }

        public void TST(Platters platter)
        {
            if (platter != Platters.LargePlatter && platter != Platters.SmallPlatter)
            {
                throw new Exception($"AutoCribVX500: Invalid platter.");
            }

            string platterParam = platter == Platters.LargePlatter ? "L" : "S1";
            var cmd = $"TST {platterParam}";
            SendInternal(cmd, 10000);
        }

        public bool IsDoorClosed()
        {
            RDS();
            // Matches "DC" anywhere in the response, not only in RDS-DC-OK.
            return Responses.CheckForCodes(new[] { "DC" });
        }

        public void Dispose()
        {
            TCPDispose();
        }

        public string CompileForDevice(string command)
        {
            return command;
        }

        public string DecompileFromDevice(byte[] response, int length)
        {
            // Only the first length bytes are decoded.
            return Encoding.UTF8.GetString(response, 0, length);
        }
    }
}
