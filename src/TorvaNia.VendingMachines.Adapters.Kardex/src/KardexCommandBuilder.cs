using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;

namespace TorvaNia.VendingMachines.Adapters.Kardex
{
    public class KardexCommandBuilder : ICommandResponseChecker
    {
        public string HOSTID { get; set; } = "0000";

        public string ADDR { get; set; } = string.Empty;
        public int CODE { get; set; }
        public int TRAY { get; set; }
        public int TRAYNEXT { get; set; }
        public int POS { get; set; }
        public int POS2 { get; set; }
        public int DEPTH { get; set; }
        public int QUANT { get; set; }
        public string ORDER { get; set; } = string.Empty;
        public string ART { get; set; } = string.Empty;
        public string DESC { get; set; } = string.Empty;
        public int LIGHTX { get; set; }
        public int LIGHTY { get; set; }
        public int HEIGHT { get; set; }
        public int MPOS { get; set; }
        public int MPOS2 { get; set; }
        public string TICTEXT { get; set; } = string.Empty;


        private const string _aliveDescription = "__alive__";
        
        private Dictionary<string, CommandState> _state = new Dictionary<string, CommandState>();

        private string _regexArrivalResponsePattern = @"^(201|202|203|0|101|102|103|104|106|107|108|301|302)\|\d{1,}";
        private string _regexErrorResponsePattern = @"^(101|102|103|104|106|107|108)\|\d{1,}";
        private const int DisplayLineLength = 20;

        public const string RESPONSECODE_ARRIVED = "203";
        public const string RESPONSECODE_NOERROR = "0";
        public const string RESPONSECODE_CANCEL = "107";
        public const string RESPONSECODE_TIMEOUT = "104";
        public const int CODE_CONFIRM = 50;
        public const int CODE_CANCEL = 53;
        public const int CODE_ALIVE = 61;

        public static KardexCommandBuilder GetNewAlive(string address)
        {
            var result = new KardexCommandBuilder();
            result.SetDefaults();
            result.ADDR = address;
            result.CODE = KardexCommandBuilder.CODE_ALIVE;
            result.DESC = KardexCommandBuilder._aliveDescription;
            return result;
        }

        public string Build(string hostID = null)
        {
            if (string.IsNullOrWhiteSpace(ADDR))
                throw new Exception("ADDR has to be set");

            if (TRAY < 0)
                throw new Exception($"TRAY has invalid value '{TRAY}'");

            HOSTID = string.IsNullOrEmpty(hostID) ? HOSTID : hostID;
            ART = ToDisplayLine(ART, DisplayLineLength);
            ORDER = ToDisplayLine(ORDER, DisplayLineLength);

            return $"{CODE}|{HOSTID}|{ADDR}|{TRAY}|{TRAYNEXT}|{POS}|{POS2}|{MPOS}|{MPOS2}|{DEPTH}|{LIGHTX}|{LIGHTY}|{HEIGHT}|{QUANT}|{ORDER}|{ART}|{DESC}|{TICTEXT}\r\n";
        }

        public void SetDefaults()
        {
            HOSTID = "0000";
            MPOS2 = MPOS = HEIGHT = LIGHTY = LIGHTX = QUANT = DEPTH = POS2 = POS = TRAYNEXT = TRAY = CODE = 0;
            ART = DESC = ORDER = string.Empty;
            TICTEXT = "Tick 1";
        }

        /// <summary>
        /// Checks request is ALIVE
        /// </summary>        
        private bool IsAliveResponse(string message)
        {
            // message example: "0|__alive__|DD10|1112|1112|2|||||||||||||0\r\n0|__alive__|DD10|1112|1112|2|||||||||||||0"
            return message.Contains("|__alive__|");
        }
        
        public bool IsComplete(string command, string response)
        {
            if (string.IsNullOrWhiteSpace(response))
                return true;

            return Regex.IsMatch(response, _regexArrivalResponsePattern);
        }

        public bool IsConfirmOrCancelResponse(
            IReadOnlyCollection<string> responses, 
            string expectedConfirmed, 
            string expectedCanceled)
        {
            return IsConfirmResponse(responses, expectedConfirmed) ||
                IsCancelResponse(responses, expectedCanceled);
        }

        public bool IsConfirmResponse(
            IReadOnlyCollection<string> responses, 
            string expectedConfirmed)
        {
            if (responses == null)
                return false;

            return responses.Any(x => x != null && !IsAliveResponse(x) && x.StartsWith(expectedConfirmed));
        }

        public bool IsCancelResponse(
            IReadOnlyCollection<string> responses, 
            string expectedCanceled)
        {
            if (responses == null)
                return false;

            return responses.Any(x => x != null && !IsAliveResponse(x) && x.StartsWith(expectedCanceled));
        }

        public bool IsTimeoutResponse(
            IReadOnlyCollection<string> responses,
            string expectedTimeouted)
        {
            if (responses == null)
                return false;

            return responses.Any(x => x != null && !IsAliveResponse(x) && x.StartsWith(expectedTimeouted));
        }

        public bool IsErrorResponse(
            IReadOnlyCollection<string> responses)
        {
            if (responses == null)
                return false;

            return responses.Any(x => !string.IsNullOrEmpty(x) && Regex.IsMatch(x, _regexErrorResponsePattern));
        }

        public bool IsConfirmedResult(IReadOnlyCollection<string> responses)
        {
            if (responses == null)
                return false;

            return responses.Any(x => x != null && !IsAliveResponse(x) && x.StartsWith("0|"));
        }

        public string GetExpectedConfirmedResult(string hostID)
        {
            return RESPONSECODE_NOERROR + string.Format("|{0}|{1}|{2}|", hostID, ADDR, TRAY);
        }

        public string GetExpectedCanceledResult(string hostID)
        {
            return RESPONSECODE_CANCEL + string.Format("|{0}|{1}|{2}|", hostID, ADDR, TRAY);
        }

        public string GetExpectedTimeoutedResult(string hostID)
        {
            return RESPONSECODE_TIMEOUT + string.Format("|{0}|{1}|{2}|", hostID, ADDR, TRAY);
        }

        /// <summary>
        /// Saves current state in dictionary
        /// </summary>        
        public void Save(string name = null)
        {
            name = string.IsNullOrWhiteSpace(name) ? "__null__" : name;
            _state[name] = new CommandState();
            CopyProperties(this, _state[name]);
        }

        /// <summary>
        /// Restores current state by name
        /// </summary>        
        public void Restore(string name = null)
        {
            name = string.IsNullOrWhiteSpace(name) ? "__null__" : name;
            if (!_state.ContainsKey(name))
            {
                return;
            }

            CopyProperties(_state[name], this);
        }

        private string ToDisplayLine(string text, int maxLength)
        {
            if (text?.Length > maxLength)
            {
                return text.Substring(0, maxLength);
            }
            return text;
        }

        private void CopyProperties<T, TU>(T source, TU dest)
        {
            var sourceProps = source.GetType().GetProperties().Where(p => p.CanWrite).ToArray();
            var destProps = dest.GetType().GetProperties().Where(p => p.CanWrite).ToArray();

            foreach (var property in sourceProps)
            {
                if (destProps.Any(x => x.Name == property.Name))
                {
                    var destinationProperty = destProps.First(x => x.Name == property.Name);
                    object value = property.GetValue(source);
                    destinationProperty.SetValue(dest, value);
                }
            }
        }

        private class CommandState
        {
            public int CODE { get; set; }
            public string ADDR { get; set; }
            public int TRAY { get; set; }
            public int TRAYNEXT { get; set; }
            public int POS { get; set; }
            public int POS2 { get; set; }
            public int DEPTH { get; set; }
            public int QUANT { get; set; }
            public string ORDER { get; set; }
            public string ART { get; set; }
            public string DESC { get; set; }
            public int LIGHTX { get; set; }
            public int LIGHTY { get; set; }
            public int HEIGHT { get; set; }
            public int MPOS { get; set; }
            public int MPOS2 { get; set; }
            public string TICTEXT { get; set; }
        }
    }
}
