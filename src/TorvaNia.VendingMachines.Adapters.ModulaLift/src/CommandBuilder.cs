/*
 * Builds the newline-terminated, pipe-separated command lines sent to the lift. Each command
 * method passes a command name, a request id and optional parameters into Build. Build prefixes
 * the line with MachineNo and BayNo run together, then adds the request id and the command. Build
 * also stores the command and request id in the public properties, so the builder keeps state
 * between calls. IsComplete returns false for every response.
 */
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    public class CommandBuilder : IResponseChecker
    {
        public int MachineNo { get; set; } = 1;
        public int BayNo { get; set; } = 1;
        public string Command { get; set; }
        public int RequestId { get; set; } = 1;

        private string Build(string command, int requestId)
        {
            return Build(command, requestId, true, null);
        }

        /// <summary>
        /// Example: MachineNo 1, BayNo 1, request id 7 and CALL with tray 5 and position 1 give
        /// "11|7|CALL|1005|1\r\n". A null or blank parameter is skipped entirely, which moves every
        /// later parameter one field to the left. With fixValue, each parameter is trimmed before
        /// it is added.
        /// </summary>
        private string Build(string command, int requestId, bool fixValue, params object[] parameters)
        {
            Command = command;
            // The command methods default the id to -1, so any id of zero or less reuses the
            // previous RequestId. That value starts at 1.
            RequestId = requestId > 0 ? requestId : RequestId;

            string value = $"{MachineNo}{BayNo}|{RequestId}|{Command}";
            if (parameters != null && parameters.Any())
            {
                foreach (var p in parameters)
                {
                    var pValue = p?.ToString();
                    if (string.IsNullOrWhiteSpace(pValue)) continue;
                    if (fixValue)
                    {
                        value += "|" + pValue.Trim();
                    }
                    else
                    {
                        value += "|" + pValue;
                    }
                }
            }
            value += "\r\n";
            return value;
        }

        public int GetMachineTrayNo(int tray)
        {
            // Pads the tray to three digits after MachineNo. For example, MachineNo 2 and tray 37
            // give "2037", which parses to 2037. A tray above 999 is not padded and adds digits,
            // so MachineNo 1 with tray 1234 gives 11234.
            return int.Parse($"{MachineNo}" + tray.ToString().PadLeft(3, '0'));
        }

        public string StatusCmd(int requestId = -1)
        {
            return Build("STATUS", requestId);
        }

        public string CallCmd(int tray, int position, int requestId = -1)
        {
            return Build("CALL", requestId, true, GetMachineTrayNo(tray), position);
        }

        public string ReturnCmd(int position, int requestId = -1)
        {
            return Build("RETURN", requestId, true, position);
        }

        public string LedBarLight(int x, int y, int orders, int requestId = -1)
        {
            return Build("LEDBAR_LIGHT", requestId, true, x, y, orders);
        }

        public string LedBarLightOff(int requestId = -1)
        {
            return Build("LEDBAR_LIGHT_OFF", requestId);
        }

        public string LaserOnCmd(int requestId = -1)
        {
            return Build("LASER_ON", requestId);
        }

        public string LaserOffCmd(int requestId = -1)
        {
            return Build("LASER_OFF", requestId);
        }

        public string LaserHomeCmd(int requestId = -1)
        {
            return Build("LASER_HOME", requestId);
        }

        public string LaserGoCmd(int position, int x, int y, int requestId = -1)
        {
            return Build("LASER_GO", requestId, true, position, x, y);
        }

        public string LaserStatusCmd(int requestId = -1)
        {
            return Build("LASER_STATUS", requestId);
        }

        public string DisplayClearCmd(int requestId = -1)
        {
            return Build("DISPLAY_CLEAR", requestId);
        }

        public string DisplayShowCmd(string message, int column, bool showArrow, int requestId = -1)
        {
            // A pipe would start a new field and CR or LF would end the line early, so each is
            // replaced by a space. fixValue is false below so that the spaces TrimMessage puts
            // around the text are kept.
            message = message?.Replace("|", " ").Replace("\r", " ").Replace("\n", " ");
            // The arrow flag is sent as 1 or 0.
            return Build("DISPLAY_SHOW", requestId, false, message, column, showArrow ? 1 : 0);
        }

        public bool IsComplete(string response)
        {
            return false;
        }
    }
}
