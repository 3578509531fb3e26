/*
 * Drives a locker controller over TCP. Each method builds a text command from address, position
 * and operation arguments, normalized through AutoLockerFXParser, and passes it to the inherited
 * SendInternal, which clears and refills Responses on every call. DSC is the discovery step: its
 * reply lines become the box list that IsAddressDiscovered and IsDSCProcessed read, and that list
 * is also written to a JSON file in the temp folder. IsDoorClosed pairs an RDS query with a check
 * of the collected replies, which is how the class serves as a door status source. The connection
 * opens on the first send, so IPAddress and PortNo must be set before any command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class AutoCribAutoLockerFX : AutoCribTCPBase, IDoorStatusSource, IDisposable
    {
        /// <summary>
        /// Null until DSC has run; it is filled from the DSC reply lines and read by the address
        /// checks.
        /// </summary>
        private List<LockerFXBox> _boxes;

        /// <summary>
        /// The checker passed to the base decides when a reply is complete. _commands and Responses
        /// must be set here because every send encodes through the first and clears and fills the
        /// second.
        /// </summary>
        public AutoCribAutoLockerFX() :
            base(new AutoLockerFXResponseCheck())
        {
            _commands = new AutoCribCommands();
            Responses = new MachineResponses();
        }

        public void SendRawText(string command, int timeout = 2000)
        {
            SendInternal(command, timeout);
        }

        /// <summary>
        /// Runs discovery with a 5000 ms wait, since the board's reply may arrive in several
        /// pieces. It then parses the lines into boxes and returns the path of the saved
        /// configuration file.
        /// </summary>
        public string DSC()
        {
            SendInternal(AutoCribCommands.CMD_DSC, 5000);

            // save boxes for address checks
            _boxes = LockerFXBox.BoxesFromResponse(Responses.GetLines());

            return SaveConfiguration(_boxes);
        }

        public bool IsDSCProcessed => _boxes != null;

        public void LON(string address, int timeout = 0)
        {
            var x = AutoLockerFXParser.GetAddress(address);
            // Clamps the timeout to 0..999, so -5 becomes 0 and 1500 becomes 999, which keeps the
            // argument to at most three digits.
            var t = timeout < 0 ? 0 : timeout > 999 ? 999 : timeout;

            // The address is left-padded to three digits, so "7" is sent as "007".
            var command = string.Format("{0} {1} {2}", AutoCribCommands.CMD_LON, x.PadLeft(3, '0'), t);
            SendInternal(command, 2000);
        }

        public void LED(string address, string position, string operation)
        {
            var x = AutoLockerFXParser.GetAddress(address);
            var y = AutoLockerFXParser.GetLEDPosition(position);
            var o = AutoLockerFXParser.GetLEDOperation(operation);
            var command = AutoCribCommands.CMD_LED + " " + x.PadLeft(3, '0') + " " + y + " " + o;
            SendInternal(command, 2000);
        }

        public void PBL(string address, string position, string operation)
        {
            var x = AutoLockerFXParser.GetAddress(address);
            var p = AutoLockerFXParser.GetLEDPosition(position);
            var o = AutoLockerFXParser.GetPBLOperation(operation);
            var command = AutoCribCommands.CMD_PBL + " " + x.PadLeft(3, '0') + " " + p + " " + o;
            // A timeout of 0 still waits briefly: the agent raises it to 1 ms, which allows one
            // empty 100 ms poll retry, so each waiting round lasts about 200 ms.
            SendInternal(command, 0);
        }

        public void LOF(string address)
        {
            var x = AutoLockerFXParser.GetAddress(address);

            var command = AutoCribCommands.CMD_LOF + " " + x;
            SendInternal(command);
        }

        public void ADD(string operation, string address, int? addressNew = null)
        {
            var x = AutoLockerFXParser.GetAddress(address);
            // The new address is clamped to 1..127, so 200 is sent as 127 and 0 as 1. When no new
            // address is given, nothing is appended.
            var nextAddress = addressNew.HasValue ?
                    (addressNew > 127 ? " 127" : (addressNew < 1 ? " 1" : " " + addressNew)) :
                    string.Empty;
            var o = AutoLockerFXParser.GetADDOperation(operation);

            var command = AutoCribCommands.CMD_ADD + " " + o + " " + x + nextAddress;
            SendInternal(command);
        }

        public void RLS(string address)
        {
            // A blank address omits the argument, so the command goes out as a bare "RLS"; RDS and
            // RES use the same pattern.
            var x = string.IsNullOrWhiteSpace(address) ? string.Empty : (" " + AutoLockerFXParser.GetAddress(address));

            var command = AutoCribCommands.CMD_RLS + x;
            SendInternal(command);
        }

        public void RDS(string address = null)
        {
            var x = string.IsNullOrWhiteSpace(address) ? string.Empty : (" " + AutoLockerFXParser.GetAddress(address));

            var command = AutoCribCommands.CMD_RDS + x;
            SendInternal(command, 1000);
        }

        public void RES(string address)
        {
            var x = string.IsNullOrWhiteSpace(address) ? string.Empty : (" " + AutoLockerFXParser.GetAddress(address));

            var command = AutoCribCommands.CMD_RES + x;
            SendInternal(command);
        }

        public void RSS(int address, string position)
        {
            var x = AutoLockerFXParser.GetAddress(address);
            var p = AutoLockerFXParser.GetRSSPosition(position);

            var command = AutoCribCommands.CMD_RSS + " " + x + " " + p;
            SendInternal(command);
        }

        public void TCP(string operation, string data)
        {
            if (string.IsNullOrWhiteSpace(operation))
                throw new Exception("Invalid TCP operation");
            operation = operation.ToUpper();
            // The operation is upper-cased first, so "ip" and "host" are validated too. An IP
            // address must pass NetHelper, and a host name may be at most 15 characters.
            if (operation == "IP" && (string.IsNullOrWhiteSpace(data) || !NetHelper.IsIPAddressValid(data)))
            {
                throw new Exception("Invalid IP address '" + data + "'");
            }
            if (operation == "HOST" && (string.IsNullOrWhiteSpace(data) || data.Length > 15))
            {
                throw new Exception("Invalid TCP Host name '" + data + "'");
            }

            var o = AutoLockerFXParser.GetTCPOperation(operation);

            var x = string.IsNullOrWhiteSpace(data) ? string.Empty : (" " + data);

            var command = AutoCribCommands.CMD_TCP + " " + o + x;
            SendInternal(command);
        }

        public void DBG(bool setON)
        {
            var option = setON ? "ON" : "OFF";
            var command = AutoCribCommands.CMD_DBG + " " + option;
            SendInternal(command);
        }

        public void FMW()
        {
            SendInternal(AutoCribCommands.CMD_FMW, 5000);
        }

        /// <summary>
        /// Sends RDS with no address and reports closed only when the collected replies contain the
        /// "RDS DC" code; any other reply counts as not closed.
        /// </summary>
        public bool IsDoorClosed()
        {
            RDS();
            return Responses.CheckForCodes(new[] { AutoCribCommands.DOOR_Locker_STATUS_CLOSED }, 0);
        }

        public bool IsAddressDiscovered(string address)
        {
            int boxNo;

            // Returns false before DSC has run, after a discovery that found no boxes, or for an
            // address that does not parse as an integer. For example, "012" parses to 12 and
            // matches box 12.
            if(_boxes == null ||  _boxes.Count() == 0 || !int.TryParse(address, out boxNo))
            {
                return false;
            }

            return _boxes.Any(x => x.Number == boxNo);
        }

        /// <summary>
        /// Save configuration to disk - and log it also
        /// </summary>
        /// <param name="boxes"></param>
        /// <returns></returns>
        private string SaveConfiguration(List<LockerFXBox> boxes)
        {
            // The file name carries the time to the minute, so two discoveries in the same minute
            // share a name; the earlier file is deleted and replaced.
            var settingsFile = Path.Combine(Path.GetTempPath(), "LockerFx" + DateTime.Now.ToString("yyMMddHHmm") + ".json");

            if (File.Exists(settingsFile))
            {
                File.Delete(settingsFile);
            }

            // A null box list yields an empty string, which is still logged and written, giving an
            // empty file.
            var configJson = boxes == null ? string.Empty : JsonConvert.SerializeObject(boxes);
            VendingMachinesEventSource.Log.Info(GetName + ": board discovering finished with configuration '" + configJson + "'");

            File.WriteAllText(settingsFile, configJson);

            return settingsFile;
        }

        public void Dispose()
        {
            TCPDispose();
        }

        protected override string GetName => "AutoCribAutoLockerFX";
    }
}
