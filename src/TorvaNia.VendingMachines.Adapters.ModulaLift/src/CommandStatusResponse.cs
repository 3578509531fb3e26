/*
 * Reads a STATUS reply, adding four tray numbers and an error code string taken from fields 4 to 8
 * of the base split. Any response code other than zero counts as an error, and code 1 means manual
 * intervention. The error message first uses the base checks, then falls back to status-specific
 * meanings for codes 1 to 4.
 */
namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    internal class CommandStatusResponse : CommandResponse
    {
        public int Pos1PickTray { get; set; }
        public int Pos2PickTray { get; set; }
        public int Pos1ExeTray { get; set; }
        public int Pos2ExeTray { get; set; }
        public string ErrorCode { get; set; }

        public CommandStatusResponse(string response) : base(response)
        {
            // The base constructor has already filled _parts when this runs. The null-conditional
            // checks cover a blank response, where _parts stays null.
            Parse();
        }

        public override bool IsError()
        {
            // A missing code is null, and null is not equal to 0, so a reply without a code is
            // also an error.
            return base.IsError() || ResponseCode != 0;
        }

        public bool IsManualIntervention()
        {
            return ResponseCode == 1;
        }

        public override string GetErrorMessage()
        {
            var message = base.GetErrorMessage();
            if (!string.IsNullOrEmpty(message))
            {
                return message;
            }
            switch (ResponseCode)
            {
                case 1:
                    return "Bay in manual";
                case 2:
                    return "Bay not ready (offline or local)";
                case 3:
                    return "No operator logged in";
                case 4:
                    return "Bay engaged";
                default:
                    break;
            }
            // Codes such as 0 or 7 give "No error", while a null code gives "Missing code".
            return ResponseCode == null ? "Missing code" : "No error";
        }

        /// <summary>
        /// Example: "11|5|STATUS|0|1003|0|0|0|E" sets Pos1PickTray to 1003 and ErrorCode to "E",
        /// and leaves the other trays at 0. Missing fields keep their default values.
        /// </summary>
        private void Parse()
        {
            if (_parts?.Length > 4)
            {
                Pos1PickTray = int.Parse(_parts[4]);
            }
            if (_parts?.Length > 5)
            {
                Pos2PickTray = int.Parse(_parts[5]);
            }
            if (_parts?.Length > 6)
            {
                Pos1ExeTray = int.Parse(_parts[6]);
            }
            if (_parts?.Length > 7)
            {
                Pos2ExeTray = int.Parse(_parts[7]);
            }
            if (_parts?.Length > 8)
            {
                ErrorCode = _parts[8].Trim();
            }
        }

        public override string ToString()
        {
            return base.ToString() + $" Pos1PT:{Pos1PickTray}, Pos2PT:{Pos2PickTray}, Pos1ET:{Pos1ExeTray}, Pos2ET:{Pos2ExeTray}, ErrorCode:{ErrorCode}";
        }
    }
}
