/*
 * Text-command client for an LX2000 machine built on the shared TCP base. Each public command
 * method formats a short command and sends it through SendInternal with its own wait value. The
 * reply is left in Responses for callers to inspect with CheckForCodes. Calibrate and FET chain
 * several commands and read the collected replies as calibration, door and move results. The
 * constructor hands LX2000ResponseCheck to the base to judge when a reply is complete. Command
 * text goes out unchanged and replies are decoded as UTF-8.
 */
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class AutoCribLX2000 : AutoCribTCPBase, IDoorStatusSource, IDisposable
    {
        /// <summary>
        /// PART is replaced by a platter code, giving for instance M\s*c1(.|\n)*. A reply that
        /// passes CheckForCodes with it counts as that platter being calibrated.
        /// </summary>
        private const string CheckCalibrationPattern = @"PART\s*c1(.|\n)*";
        /// <summary>
        /// Each platter loop allows four recalibrations; a fifth failing check returns an error.
        /// </summary>
        private const int CalibrationTries = 5;
        protected override string GetName => "AutoCribLX2000";

        private readonly string[] CodesMoveComplete = new string[] { "MC" };
        
        public AutoCribLX2000() : base(new LX2000ResponseCheck())
        {
            _commands = new AutoCribCommands();
            Responses = new MachineResponses();
        }
        public void CAL(Platters platter)
        {
            ValidatePlatters(platter);
            string lp = PlatterToString(platter);
            var cmd = "CAL " + lp;
            SendInternal(cmd, 30000);
        }

        public (bool isError, string errorDescription) Calibrate()
        {
            // A reply containing RCS-CC ends calibration at once with no error. Otherwise the
            // front door must report RDS-DC-OK before any platter is touched.
            RCS();
            if (Responses.CheckForCodes(new[] { "RCS-CC" }))
            {
                return (false, null);
            }
            RDS();
            if (!Responses.CheckForCodes(new[] { "RDS-DC-OK" }))
            {
                return (true, "Front door is opened");
            }
            int i = CalibrationTries;
            // One RSA reply serves as the first check for each platter in turn; RSA is re-sent
            // only after a recalibration.
            RSA();
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "M")))
            {
                if (i < CalibrationTries) VendingMachinesEventSource.Log.Info(GetName + ": calibration retry for Large Platter (M)");
                // Trace with i = 5: failing checks bring i to 4, 3, 2 and 1, each followed by
                // recalibration and RSA. The fifth failing check reaches 0 and returns the error.
                // The retry log appears from the second failing check on.
                if (--i == 0)
                {
                    return (true, "Error when calibrating Large Platter");
                }
                CAL(Platters.MainPlatter);
                // The main and large platters also run TST after CAL; the small platters only
                // recalibrate.
                TST(Platters.MainPlatter);
                RSA();
            }
            i = CalibrationTries;
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "L")))
            {
                if (i < CalibrationTries) VendingMachinesEventSource.Log.Info(GetName + ": calibration retry for Large Platter (L)");
                if (--i == 0)
                {
                    return (true, "Error when calibrating Large Platter");
                }
                CAL(Platters.LargePlatter);
                TST(Platters.LargePlatter);
                RSA();
            }
            i = CalibrationTries;
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S1")))
            {
                if (i < CalibrationTries) VendingMachinesEventSource.Log.Info(GetName + ": calibration retry for Small 1 Platter (S1)");
                if (--i == 0)
                {
                    return (true, "Error when calibrating Small 1 Platter");
                }
                CAL(Platters.SmallPlatter);
                RSA();
            }
            i = CalibrationTries;
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S2")))
            {
                if (i < CalibrationTries) VendingMachinesEventSource.Log.Info(GetName + ": calibration retry for Small 2 Platter (S2)");
                if (--i == 0)
                {
                    return (true, "Error when calibrating Small 2 Platter");
                }
                CAL(Platters.SmallPlatter2);
                RSA();
            }
            i = CalibrationTries;
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S3")))
            {
                if (i < CalibrationTries) VendingMachinesEventSource.Log.Info(GetName + ": calibration retry for Small 3 Platter (S3)");
                if (--i == 0)
                {
                    return (true, "Error when calibrating Small 3 Platter");
                }
                CAL(Platters.SmallPlatter3);
                RSA();
            }
            return (false, null);
        }

        public FETResult FET(int lp, int module, int position, int width)
        {
            int stack = LX2000Parser.ModuleToStack(module);
            string bin = LX2000Parser.PositionToBin(module, position, width);
            int baffle = LX2000Parser.WidthToBaffle(width);
            // lp, stack and bin are joined without separators. For example, lp 1 and stack 2 give
            // FET 12 followed directly by the bin text, then a space and the baffle number.
            string cmd = string.Format("{0} {1}{2}{3} {4}", "FET", lp, stack,
                bin, baffle);
            SendInternal(cmd, 17000);
            // Without MC the move is reported failed before any other part of the reply is
            // examined.
            if (!Responses.CheckForCodes(CodesMoveComplete))
            {
                return FETResult.MoveError;
            }
            return CheckFETResponses();
        }
        private FETResult CheckFETResponses()
        {
            // The order of checks decides the result: an opened door wins over calibration
            // problems.
            if (Responses.CheckForCodes(new[] { "DO-OK" }))
            {
                return FETResult.DoorOpenedError;
            }
            // Every platter line in the reply must also pass that platter's calibration pattern;
            // the first one that fails yields CalibrationError.
            foreach (var line in Responses.GetLines().Where(x => Regex.IsMatch(x, @"^(M|L|S1|S2|S3)\s+")))
            {
                if (Regex.IsMatch(line, @"^M\s+") && !Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "M")))
                {
                    return FETResult.CalibrationError;
                }
                if (Regex.IsMatch(line, @"^L\s+") && !Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "L")))
                {
                    return FETResult.CalibrationError;
                }
                if (Regex.IsMatch(line, @"^S1\s+") && !Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S1")))
                {
                    return FETResult.CalibrationError;
                }
                if (Regex.IsMatch(line, @"^S2\s+") && !Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S2")))
                {
                    return FETResult.CalibrationError;
                }
                if (Regex.IsMatch(line, @"^S3\s+") && !Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S3")))
                {
                    return FETResult.CalibrationError;
                }
            }
            return FETResult.Success;
        }
        ///<summary>
        /// Sets a light to indicate the position in the AutoCrib.
        ///</summary>
        public void LON(int position)
        {
            // Positions are clamped to 1–15 and padded to two digits: 0 sends LON 01, 7 sends LON
            // 07 and 20 sends LON 15.
            if (position < 1) position = 1;
            else if (position > 15) position = 15;
            string cmd = "LON " + position.ToString().PadLeft(2, '0');
            SendInternal(cmd, 500);
        }
        ///<summary>
        /// Sets no light to indicate the position in the AutoCrib.
        ///</summary>
        public void LOF()
        {
            // Passes 0 as the wait value, unlike every other command here.
            SendInternal("LOF", 0);
        }
        public void RCS()
        {
            SendInternal("RCS", 4000);
        }
        ///<summary>
        /// Gets front AND all module openings. Gets information about all lock devices.
        ///</summary>
        public void RDS()
        {
            SendInternal("RDS", 1000);
        }
        ///<summary>
        /// Gets calibration information for Large Platter and all Small Platters. Returns calibration as "step numbers", so
        /// value may depend on specific settings for each AutoCrib machine.
        ///</summary>
        public void RSA()
        {
            SendInternal("RSA", 4000);
        }
        ///<summary>
        /// Moves Large Platter to position 1.
        ///</summary>
        public void ROSL()
        {
            string cmd = "ROS L";
            SendInternal(cmd, 2000);
        }
        ///<summary>
        /// Gets revision of firmware running in AutoCrib machine.
        ///</summary>
        public void RVN()
        {
            SendInternal("RVN", 2000);
        }
        ///<summary>
        /// Test Command that executes a loopback move on the platter in AutoCrib machine. Returns calibration 
        /// of all lock devices, and a miss/success on each drawer within the platter.
        ///</summary>
        public void TST(Platters platter)
        {
            ValidatePlatters(platter);
            string lp = PlatterToString(platter);
            var cmd = "TST " + lp;
            SendInternal(cmd, 10000);
        }
        #region Bonus commands
        public bool IsDoorClosed()
        {
            RDS();
            // Any reply containing DC counts as closed.
            return Responses.CheckForCodes(new[] { "DC" });
        }
        #endregion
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
            // Only the first length bytes of the buffer are decoded.
            return Encoding.UTF8.GetString(response, 0, length);
        }

        #region Utils
        private string PlatterToString(Platters platter)
        {
            switch (platter)
            {
                case Platters.LargePlatter:
                    return "L";
                case Platters.MainPlatter:
                    return "M";
                case Platters.SmallPlatter:
                    return "S1";
                case Platters.SmallPlatter2:
                    return "S2";
                default:
                    // Only SmallPlatter3 gets here once ValidatePlatters has run, which both CAL
                    // and TST do first.
                    return "S3";
            }
        }
        private void ValidatePlatters(Platters platter)
        {
            // Rejects enum values outside the five platters, such as an integer cast to Platters.
            if (platter != Platters.LargePlatter && platter != Platters.MainPlatter && platter != Platters.SmallPlatter
                && platter != Platters.SmallPlatter2 && platter != Platters.SmallPlatter3)
            {
                throw new Exception($"{GetName}: Invalid platter '{platter}'.");
            }
        }
        #endregion
    }
}
