/*
 * Drives a vending machine controller over a serial port at 9600 baud, 8 data bits, no parity and
 * one stop bit, using short text commands. Each public command builds its bytes with
 * AutoCribCommands.GetBytes and hands them to SendToPort, which clears Responses, logs the request
 * and writes it through TryAction. TryAction retries a failed port action by closing and reopening
 * the port with growing pauses. Replies arrive through the port's DataReceived event and are
 * buffered until the text ends in a newline; they are then split into lines, added to Responses
 * and announced through MessageReceived. Many commands then ask Responses.CheckForCodes for
 * expected codes, and FET and Calibrate turn those checks into results. Open has to set a valid
 * port number before any command can write.
 */
namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    using System;
    using System.Collections.Concurrent;
    using System.IO.Ports;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Eldatix.TorvaNia.VendingMachines.CrossCutting;


    public class AutoCribTX750 : IDoorStatusSource, IDisposable
    {
        /// <summary>
        /// Null until OpenPort runs and again after ClosePort; ThrowIfPortNotOpened rejects both a
        /// null port and a closed one before a write.
        /// </summary>
        SerialPort _port;
        /// <summary>
        /// Last number passed to OpenPort; TryAction reopens this same port number on every retry.
        /// </summary>
        int _portNumber;
        AutoCribCommands _commands;
        /// <summary>
        /// Collects text across DataReceived calls until it ends with Environment.NewLine, then is
        /// reset to empty once it has been split into lines.
        /// </summary>
        string _comResponse = string.Empty;

        readonly string[] CodesAny = new string[] { "!ANY!" };
        readonly string[] CodesOK = new string[] { "OK" };
        readonly string[] CodesMoveComplete = new string[] { "MC" };
        /// <summary>
        /// Built per part by replacing PART; "L" gives L\s*c1(.|\n)*, which is the part name,
        /// optional whitespace, then c1 and anything after. Calibrate and CheckFETResponses both
        /// use it.
        /// </summary>
        const string CheckCalibrationPattern = @"PART\s*c1(.|\n)*";
        /// <summary>
        /// Numeric arguments are left-padded with this digit, so 50 padded to 4 becomes 0050;
        /// PadLeft never truncates, so longer values go out unchanged.
        /// </summary>
        const char PaddingChar = '0';
        /// <summary>
        /// Calibrate's starting counter for each part; the counter reaches zero on the fifth failed
        /// check, so each part gets at most four CAL and RSA rounds.
        /// </summary>
        const int CalibrationTries = 5;

        /// <summary>
        /// The 33 location strings FET accepts. Matching is exact and case-sensitive, and FET
        /// applies no padding, so "10a" or "11" is rejected.
        /// </summary>
        readonly string[] locations = new string[] { "111", "112", "113", "114", "115", "116", "117", "118", "121",
            "122", "123", "124", "125", "126", "127", "128",
            "131", "132", "133", "134", "135", "136", "137", "138",
            "101", "102", "103", "10A", "10B", "10C", "10D", "10E", "10F"
        };

        /// <summary>
        /// Raised with a null sender after each complete reply; it carries every line now in
        /// Responses, not only the new ones.
        /// </summary>
        public event EventHandler<AutoCripResponseArgs> MessageReceived;
        /// <summary>
        /// Raised by TryAction with a null sender: ConnectionRestored after each successful reopen,
        /// ConnectionLost after the third and later failures.
        /// </summary>
        public event EventHandler<ComPortErrorArgs> OnComError;
        public MachineResponses Responses { get; private set; }

        public AutoCribTX750()
        {
            _commands = new AutoCribCommands();
            Responses = new MachineResponses();
        }

        /// <summary>
        /// Old replies are dropped first; opening goes through TryAction, so a failed open is
        /// retried with OpenPort(_portNumber).
        /// </summary>
        public void Open(int portNo)
        {
            Responses.Clear();
            TryAction(() => { OpenPort(portNo); });
        }

        /// <summary>
        /// Calibrate platters
        /// </summary>
        public void CAL(Platters platter)
        {
            // Any value other than the three named platters, UpperTambour for example, falls
            // through to TU.
            string platterPrefix = platter == Platters.LargePlatter ? "L" :
                platter == Platters.SmallPlatter ? "S" :
                platter == Platters.LowerTambour ? "T" : "TU";
            SendToPort(_commands.GetBytes("CAL", platterPrefix, null, null));
            // The check result is not used here; Calibrate follows CAL with its own move-complete
            // check.
            Responses.CheckForCodes(CodesOK, 2);
        }

        /// <summary>
        /// Configuration check
        /// </summary>
        public void CFG()
        {
            SendToPort(_commands.GetBytes("CFG"));
        }

        /// <summary>
        /// Turn OFF. Set LED turn off time (0 to 9999 ms)
        /// </summary>
        public void CLTF(int miliseconds)
        {
            // Clamps to the four digits the command carries: -5 becomes 0 and then 0000, and 12000
            // becomes 9999.
            if (miliseconds < 0)
                miliseconds = 0;
            else if (miliseconds > 9999)
                miliseconds = 9999;
            SendToPort(_commands.GetBytes("CLTF", miliseconds.ToString().PadLeft(4, PaddingChar), null, null));
            // The character class matches a literal dot or whitespace between CLTF and the digits,
            // so a reply such as CLTF 0050-OK matches.
            Responses.CheckForCodes(@"CLTF[.\s]*\d+-OK", 10);
        }

        /// <summary>
        /// Change offset for platter
        /// </summary>
        public void COS(Platters platter, int offset)
        {
            // Only the large and small platters get a prefix; every other platter passes null to
            // GetBytes.
            string platterPrefix = platter == Platters.LargePlatter ? "L" : platter == Platters.SmallPlatter ? "S" : null;
            SendToPort(_commands.GetBytes("COS", platterPrefix, offset.ToString().PadLeft(4, PaddingChar), null));
        }

        /// <summary>
        /// Change calibration parameters
        /// </summary>
        public void CPR()
        {
            SendToPort(_commands.GetBytes("CPR", "B", null, null));
        }

        /// <summary>
        /// Change stall parameter
        /// </summary>
        public void CS(int stallNo, Platters platter, int offset)
        {
            // The stall number becomes part of the command name; stall 3 sends CS3.
            var command = $"CS{stallNo}";
            string platterPrefix = platter == Platters.SmallPlatter ? "S" : 
                platter == Platters.LargePlatter ? "L" : platter == Platters.LowerTambour ? "T" : null;
            // UpperTambour has no prefix here, so it is rejected before anything is sent.
            if (string.IsNullOrEmpty(platterPrefix))
                throw new Exception($"{command} command: invalid platter {platter}");

            SendToPort(_commands.GetBytes(command, platterPrefix, offset.ToString().PadLeft(4, PaddingChar), null));
        }

        /// <summary>
        /// Read of a position table value at location (akin to Manager's bin number)
        /// </summary>
        public void CTB_R(string location)
        {
            if (string.IsNullOrWhiteSpace(location))
                throw new Exception("CTB command: location is not set");
            // A location such as "5" goes out as "005".
            SendToPort(_commands.GetBytes("CTB", "R", location.PadLeft(3, PaddingChar), null));
        }

        /// <summary>
        /// Update of a position table value (akin to Manager's bin number)
        /// </summary>
        public void CTB_U(string location, string tableValue)
        {
            if (string.IsNullOrWhiteSpace(location))
                throw new Exception("CTB command: location is not set");
            if (string.IsNullOrWhiteSpace(tableValue))
                throw new Exception("CTB command: value is not set");

            SendToPort(_commands.GetBytes("CTB", "U", location.PadLeft(3, PaddingChar), tableValue.PadLeft(4, PaddingChar)));
        }

        /// <summary>
        /// Perform a move A-Axis Item from one location to another
        /// </summary>
        public FETResult FET(string location, int tambourUpper, int tambourLower)
        {
            if (string.IsNullOrWhiteSpace(location))
                throw new Exception("FET command: location is not set");
            // Checked against the fixed locations list before any clamping or sending.
            if (!locations.Contains(location))
                throw new Exception($"FET command: invalid location '{location}'");

            // check distance between upper and lower positions
            // if distance is less than 0.5", return error
            // exception: primary lower position 0.3" => 59 pulses
            if (tambourLower < 20)
                tambourLower = 20;
            // Both clamps run before the distance check, so lower 10 and upper 60 are checked as
            // 20 and 60, a gap of 40.
            if (tambourUpper > 1723)
                tambourUpper = 1723;

            // True only when PositionToPulses has an entry whose second item equals tambourLower
            // and the first such entry's first item is 59; if there is no match, Any is false and
            // the gap rule applies.
            var bypassDistanceCheck = TX750PulsesConverter.PositionToPulses.Any(x => x.Item2 == tambourLower) &&
                TX750PulsesConverter.PositionToPulses.Where(x => x.Item2 == tambourLower).Select(x => x.Item1).First() == 59;
            // The minimum gap is 56; upper 100 with lower 50 gives 50, which throws unless the
            // bypass holds.
            if (tambourUpper - tambourLower < 56 && !bypassDistanceCheck)
                throw new Exception($"FET command: tambours to close (distance = {tambourUpper - tambourLower})");

            // Sends the location, then the upper and lower positions, each padded to four digits.
            SendToPort(_commands.GetBytes("FET", location, tambourUpper.ToString().PadLeft(4, PaddingChar), tambourLower.ToString().PadLeft(4, PaddingChar)));
            // Without a move-complete code the result is MoveError, and the lines are not examined
            // further.
            if (!Responses.CheckForCodes(CodesMoveComplete, 13))
                return FETResult.MoveError;

            return CheckFETResponses();
        }

        /// <summary>
        /// This function checks response for FET commands
        /// </summary>
        /// <returns></returns>
        private FETResult CheckFETResponses()
        {
            // DO-OK anywhere in the replies is reported before any calibration line is looked at.
            if (Responses.CheckForCodes(new string[] { "DO-OK" }, 0))
                return FETResult.DoorOpenedError;

            // Responses holds only replies received after the FET request, because SendToPort
            // cleared it. Only lines starting with L, S1, TU or T followed by whitespace are
            // examined, and if none are present the result is Success.
            foreach (var response in Responses.GetLines().Where(x => Regex.IsMatch(x, @"^(L|S1|TU|T)\s+")))
            {
                // Each matched line needs its part's calibration pattern somewhere in Responses;
                // the first part without it ends the loop with CalibrationError.
                if (Regex.IsMatch(response, @"^L\s+"))
                {
                    if (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "L"), 0))
                        return FETResult.CalibrationError;
                    continue;
                }
                if (Regex.IsMatch(response, @"^S1\s+"))
                {
                    if (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S1"), 0))
                        return FETResult.CalibrationError;
                    continue;
                }
                // A TU line never reaches the T branch, because ^T\s+ needs whitespace directly
                // after T.
                if (Regex.IsMatch(response, @"^TU\s+"))
                {
                    if (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "TU"), 0))
                        return FETResult.CalibrationError;
                    continue;
                }
                if (Regex.IsMatch(response, @"^T\s+"))
                {
                    if (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "T"), 0))
                        return FETResult.CalibrationError;
                    continue;
                }
            }

            return FETResult.Success;
        }

        /// <summary>
        /// Idle state. Machine initializes at startup versus powering on directly into holding state
        /// </summary>
        public void IDL()
        {
            SendToPort(_commands.GetBytes("IDL"));
            Responses.CheckForCodes(CodesAny, 2);
        }

        /// <summary>
        /// Turn OFF all LEDs
        /// </summary>
        public void LOF()
        {
            SendToPort(_commands.GetBytes("LOF"));
        }

        /// <summary>
        /// Turn ON LED Drawer lights. Prefix must not be used in the same command string as positions.
        /// </summary>
        public void LON(string positions)
        {
            // TX750Parser.LedPositionsToHex converts the positions text before it is sent.
            SendToPort(_commands.GetBytes("LON", TX750Parser.LedPositionsToHex(positions), null, null));
        }

        /// <summary>
        /// Turn ON the LEDs between the lower and upper tambour positions
        /// </summary>
        public void LON(int lowerTambour, int upperTambour)
        {
            // The parser's positions are joined with commas and passed to the string overload,
            // which converts them to hex.
            var result = TX750Parser.TambourPulsesToLEDs(lowerTambour, upperTambour);
            LON(string.Join(",", result));
        }

        /// <summary>
        /// Set print mode - figures out columns widths by the first line
        /// </summary>
        public void MD(bool read)
        {
            SendToPort(_commands.GetBytes("MD", read ? "R" : "E", null, null));
        }

        /// <summary>
        /// Removes the tambour to allow bins to be replaced
        /// </summary>
        public void RBN()
        {
            SendToPort(_commands.GetBytes("RBN"));
            Responses.CheckForCodes(CodesAny, 2);
        }

        /// <summary>
        /// Display I/O pin signals
        /// </summary>
        public void RCS()
        {
            SendToPort(_commands.GetBytes("RCS"));
            Responses.CheckForCodes(new string[] { "CC",
                "CI", "CE" }, 4);
        }

        /// <summary>
        /// Pins 14-16 are for the option. By setting SU69=2, the system can detect the front door state
        /// </summary>
        public void RFDS()
        {
            SendToPort(_commands.GetBytes("RFDS"));
            Responses.CheckForCodes(new string[] { "FDC", "FDO" }, 2);
        }

        /// <summary>
        /// Display door state, Close = 1, Open = 0
        /// </summary>
        public void RDS()
        {
            SendToPort(_commands.GetBytes("RDS"));
        }

        /// <summary>
        /// Returns current tambour on/off time
        /// </summary>
        public void RLTF()
        {
            SendToPort(_commands.GetBytes("RLTF"));
            Responses.CheckForCodes(CodesAny, 2);
        }

        /// <summary>
        /// Homes the tambour and speeds it up to MAX continuously, breaking if emergency stop is pressed
        /// </summary>
        public void RHS()
        {
            SendToPort(_commands.GetBytes("RHS"));
        }

        /// <summary>
        /// Return platter to home position (Logic board sensor)
        /// </summary>
        public void ROS(Platters platter)
        {
            var platterPrefix = platter == Platters.LargePlatter ? "L" : 
                platter == Platters.SmallPlatter ? "S" : null;
            SendToPort(_commands.GetBytes("ROS", platterPrefix, null, null));
        }

        /// <summary>
        /// Read  Platter(s) Parameters
        /// </summary>
        public void RPP()
        {
            SendToPort(_commands.GetBytes("RPP"));
        }

        /// <summary>
        /// Read Calibration Parameters
        /// </summary>
        public void RPR()
        {
            SendToPort(_commands.GetBytes("RPR", "B", null, null));
        }

        /// <summary>
        /// Read Calibration Parameters
        /// </summary>
        public void RPV()
        {
            SendToPort(_commands.GetBytes("RPV", "B", null, null));
        }

        /// <summary>
        /// Homes ALL Axes
        /// </summary>
        public void RSA()
        {
            SendToPort(_commands.GetBytes("RSA"));
            Responses.CheckForCodes(CodesAny, 4);
        }

        /// <summary>
        /// If parameters in EEProm are used to set initial positions
        /// </summary>
        public void RS(int stallNo, Platters platter)
        {
            var command = $"RS{stallNo}";
            string platterPrefix = platter == Platters.SmallPlatter ? "S" :
                platter == Platters.LargePlatter ? "L" : platter == Platters.LowerTambour ? "T" : null;
            if (string.IsNullOrEmpty(platterPrefix))
                throw new Exception($"{command} command: invalid platter {platter}");
            SendToPort(_commands.GetBytes(command, platterPrefix, null, null));
        }

        /// <summary>
        /// Reset position table to defaults
        /// </summary>
        public void RTP()
        {
            SendToPort(_commands.GetBytes("RTP"));
            Responses.CheckForCodes(CodesAny, 2);
        }

        /// <summary>
        /// Display version number
        /// </summary>
        public void RVN()
        {
            SendToPort(_commands.GetBytes("RVN"));
        }

        /// <summary>
        /// Institue an immediate stop
        /// </summary>
        public void STP()
        {
            SendToPort(_commands.GetBytes("STP"));
        }

        /// <summary>
        /// Lock ALL Drawers. This command overrides sales/refill mode.
        /// </summary>
        public void MLK()
        {
            SendToPort(_commands.GetBytes("MLK"));
            Responses.CheckForCodes(CodesAny, 2);
        }

        /// <summary>
        /// Unlock ALL Drawers. This command overrides sales/refill mode.
        /// </summary>
        public void MUL()
        {
            SendToPort(_commands.GetBytes("MUL"));
            Responses.CheckForCodes(CodesAny, 2);
        }

        /// <summary>
        /// Lock/Unlock front door
        /// </summary>
        public void FD(bool zeroMode)
        {
            // True sends FDLK and false sends FDUL.
            SendToPort(_commands.GetBytes(zeroMode ? "FDLK" : "FDUL"));
            Responses.CheckForCodes(CodesOK, 4);
        }

        /// <summary>
        /// Test platter position
        /// </summary>
        public void TST(Platters platter)
        {
            // Any platter other than SmallPlatter is tested as L.
            var platterPrefix = platter == Platters.SmallPlatter ? "S" : "L";
            SendToPort(_commands.GetBytes("TST", platterPrefix, null, null));
        }

        /// <summary>
        /// Calibrate all the tambours/platters
        /// </summary>
        /// <returns>hasError is true if calibration failed, with the error message</returns>
        public (bool hasError, string errorMessage) Calibrate()
        {
            // Sends CAL for one part and checks for move complete. The check's result is ignored;
            // the RSA reply that follows decides whether the loop ends.
            void PerformCalibrationStep(Platters platters)
            {
                CAL(platters);
                Responses.CheckForCodes(CodesMoveComplete, 15);
            }

            Responses.Clear();
            RCS();
            // A CC code in the RCS reply makes Calibrate report success at once, without homing or
            // calibrating anything.
            if (Responses.CheckForCodes(new string[] { "CC" }, 2))
                return (false, null);

            RFDS();
            // FDC must appear in the RFDS reply; otherwise calibration stops with an error before
            // any homing.
            if (!Responses.CheckForCodes(new string[] { "FDC" }, 2))
                return (true, "Front door is opened");

            var retry = CalibrationTries;
            // One RSA homes all axes, and its reply is then checked for each part in turn.
            RSA();
            // Retry trace: the first failed check drops retry to 4 and recalibrates; the fifth
            // failed check drops it to 0 and returns the error. The log line is written only from
            // the second failed check on.
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "L"), 2))
            {
                if (retry < CalibrationTries)
                    VendingMachinesEventSource.Log.Info("TX750: calibration retry for Large Platter (L)");
                if (--retry == 0)
                    return (true, "Error when calibrating Large Platter");

                PerformCalibrationStep(Platters.LargePlatter);
                RSA();
            }

            retry = CalibrationTries;
            // Checked against the reply of the most recent RSA, since every SendToPort clears
            // Responses. The calibrated line here is named S1 even though CAL sends S.
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "S1"), 2))
            {
                if (retry < CalibrationTries)
                    VendingMachinesEventSource.Log.Info("TX750: calibration retry for Small Platter (S1)");
                if (--retry == 0)
                    return (true, "Error when calibrating Small Platter");

                PerformCalibrationStep(Platters.SmallPlatter);
                RSA();
            }

            retry = CalibrationTries;
            // CAL sends TU for UpperTambour through its fallback branch.
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "TU"), 2))
            {
                if (retry < CalibrationTries)
                    VendingMachinesEventSource.Log.Info("TX750: calibration retry for Upper Tambour (TU)");
                if (--retry == 0)
                    return (true, "Error when calibrating Upper Tambour");

                PerformCalibrationStep(Platters.UpperTambour);
                RSA();
            }

            retry = CalibrationTries;
            while (!Responses.CheckForCodes(CheckCalibrationPattern.Replace("PART", "T"), 2))
            {
                if (retry < CalibrationTries)
                    VendingMachinesEventSource.Log.Info("TX750: calibration retry for Lower Tambour (T)");
                if (--retry == 0)
                    return (true, "Error when calibrating Lower Tambour");

                PerformCalibrationStep(Platters.LowerTambour);
                RSA();
            }
            // Reached only after the L, S1, TU and T patterns have each been found.
            return (false, null);
        }

        /// <summary>
        /// Check if Front door is Closed
        /// </summary>
        public bool IsDoorClosed()
        {
            RFDS();
            // Returns true only when FDC is found in the RFDS reply.
            return Responses.CheckForCodes(new string[] { "FDC" }, 0);
        }

        /// <summary>
        /// Logs all current responses
        /// </summary>
        public void DumpResponses()
        {
            if (Responses == null || !Responses.HasData)
                return;
            foreach (var r in Responses.GetLines())
                VendingMachinesEventSource.Log.Info("Response: " + r);
        }

        void SendToPort(byte[] request)
        {
            // Clearing here means later CheckForCodes calls see only replies that arrive after
            // this request. A late reply to an earlier command can still land in the new set.
            Responses.Clear();
            // Decoded only for the log; an empty request is logged as null.
            var requestStr = request?.Any() == true ? UTF8Encoding.UTF8.GetString(request).Trim() : null;
            VendingMachinesEventSource.Log.Info("TX750: sending request: " + requestStr);
            // If the port was never opened, the first attempt throws, and TryAction's retries call
            // OpenPort with the stored number.
            TryAction(() =>
            {
                ThrowIfPortNotOpened();
                _port.Write(request, 0, request.Length);
            });
        }

        void TryAction(Action portAction)
        {
            // Six attempts in all: the first try plus one per interval. Pauses of 1, 3, 8, 15 and
            // 15 seconds follow failures one to five, 42 seconds in total, and a sixth failure is
            // rethrown.
            var sleepIntervals = new[] { 1, 3, 8, 15, 15 };
            for (var i = 0; i <= sleepIntervals.Length; ++i)
            {
                try
                {
                    // The catch has closed the port, so each retry reopens it before repeating the
                    // action.
                    if (i > 0)
                    {
                        OpenPort(_portNumber);
                        OnComError?.Invoke(null, ComPortErrorArgs.ConnectionRestored);
                        // The logged number is i + 1, so the first retry reports 2.
                        VendingMachinesEventSource.Log.Info($"TX750: COM port connection was restored (retry={i + 1})");
                    }
                    portAction();
                }
                catch (Exception exc)
                {
                    VendingMachinesEventSource.Log.Failure($"TX750: COM port action failure (retry={i + 1}): {exc}");
                    if (i >= sleepIntervals.Length)
                        throw;
                    ClosePort();
                    Thread.Sleep(TimeSpan.FromSeconds(sleepIntervals[i]));
                    // Raised only after the third, fourth and fifth failures (i = 2, 3, 4), once
                    // the pause has passed.
                    if (i > 1)
                        OnComError?.Invoke(null, ComPortErrorArgs.ConnectionLost);
                    continue;
                }
                break;
            }
        }

        void ThrowIfPortNotOpened()
        {
            if (_port == null || !_port.IsOpen)
                throw new Exception("Port is not opened");
        }

        void OpenPort(int portNo)
        {
            // The check runs before _portNumber is stored, so an invalid number leaves the earlier
            // stored number in place.
            if (portNo <= 0)
                throw new Exception($"Invalid port number '{portNo}'");
            _portNumber = portNo;

            // An already open port with the same name is kept; any other port is disposed before a
            // new one is created.
            if (_port != null)
            {
                if (_port.PortName == $"COM{portNo}" && _port.IsOpen)
                    return;
                _port.Dispose();
                _port = null;
            }

            _port = new SerialPort($"COM{portNo}", 9600, Parity.None, 8, StopBits.One);
            // The handler is attached before Open, so data that arrives right after opening has a
            // handler.
            _port.DataReceived += Port_DataReceived;
            _port.Open();
        }

        void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            var serialPort = (SerialPort)sender;
            // SerialPort raises this event on its own thread, not on the caller's.
            var indata = serialPort.ReadExisting();
            VendingMachinesEventSource.Log.Info("TX750: port data received: " + indata?.Trim());
            _comResponse += indata;

            // Partial chunks wait here; "MC\r" followed by "\n" completes only on the second call.
            if (!_comResponse.EndsWith(Environment.NewLine))
                return;

            VendingMachinesEventSource.Log.Info("TX750: complete port responce: " + _comResponse.Trim());
            // Empty entries are dropped here, and the trim and whitespace filter below drop blank
            // lines as well.
            var lines = _comResponse.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            _comResponse = string.Empty;

            Responses.Add(lines.Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray());
            // The event is raised only when Responses holds at least one line.
            if (Responses.HasData)
                MessageReceived?.Invoke(null, new AutoCripResponseArgs { Data = Responses.GetLines() });
        }

        void ClosePort()
        {
            if (_port != null)
            {
                _port.Dispose();
                _port = null;
            }
        }

        public void Dispose()
        {
            ClosePort();
        }
    }
}
