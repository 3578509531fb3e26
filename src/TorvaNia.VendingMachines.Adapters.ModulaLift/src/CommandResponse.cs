/*
 * Parses one response line from the lift and classifies it as success or error. The line is split
 * on '|' into a prefix, a request id, a command name and a numeric response code. IsError,
 * GetErrorMessage and GetErrorToken each test the four protocol error words and, for CALL only,
 * the negative response codes. They test in different ways and cover different codes. The split
 * parts stay in a protected field so that CommandStatusResponse can read further fields from them.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    internal class CommandResponse
    {
        /// <summary>
        /// Holds the fields of the split response, with index 0 being the machine and bay prefix.
        /// It stays null when the response is blank.
        /// </summary>
        protected string[] _parts;
        private string _responseText;
        public int? RequestId { get; set; }
        public string Command { get; set; }
        public int? ResponseCode { get; set; }

        private string[] _invalidResponses =
        {
            "BAD_COMMAND",
            "BAD_PARAMETERS",
            "BAD_PREFIX",
            "MISSING_ID"
        };

        /// <summary>
        /// These are the only CALL codes treated as errors. For CALL, 0 and any positive code count
        /// as success.
        /// </summary>
        private List<int> _invalidCallResponses = new List<int> { -1, -2, -3, -4, -5, -6 };

        public CommandResponse(string response)
        {
            // The trimmed text is used only for matching error words. Parse receives the untrimmed
            // text, so a trailing CRLF stays on the last field; int.Parse accepts that whitespace,
            // and Command is trimmed explicitly.
            _responseText = response.Trim();
            Parse(response);
        }

        public bool IsStatusWithId(int requestId)
        {
            // Also returns true when no id field was parsed, for example on a blank line or a bare
            // "BAD_COMMAND". As another example, "11|7|STATUS|0" checked against 7 returns true.
            return (RequestId == null || (RequestId == requestId && Command == "STATUS"));
        }

        public virtual bool IsError()
        {
            // Matches only when the whole trimmed line is exactly one of the words. The message
            // and token methods instead search anywhere in the text and ignore case.
            if (_invalidResponses.Contains(_responseText))
            {
                return true;
            }
            // handle only for CALL
            if (Command == "CALL")
            {
                if (ResponseCode != null)
                {
                    if (_invalidCallResponses.Contains(ResponseCode.Value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual string GetErrorMessage()
        {
            if (string.IsNullOrWhiteSpace(_responseText))
            {
                return null;
            }
            // The first word found decides the message, so the order of these checks matters when
            // more than one word appears.
            if (_responseText.IndexOf("BAD_PREFIX", System.StringComparison.OrdinalIgnoreCase) > -1)
            {
                return "Machine or bay is not valid";
            }
            if (_responseText.IndexOf("BAD_COMMAND", System.StringComparison.OrdinalIgnoreCase) > -1)
            {
                return "Unknown command";
            }
            if (_responseText.IndexOf("MISSING_ID", System.StringComparison.OrdinalIgnoreCase) > -1)
            {
                return "Request ID not present";
            }
            if (_responseText.IndexOf("BAD_PARAMETERS", System.StringComparison.OrdinalIgnoreCase) > -1)
            {
                return "Bad number of parameters";
            }
        
            if (Command == "CALL")
            {
                if (ResponseCode == -1)
                {
                    return "Tray number is not valid";
                }
                if (ResponseCode == -2)
                {
                    return "Position is not valid";
                }
                if (ResponseCode == -3)
                {
                    return "Position is busy";
                }
                if (ResponseCode == -4)
                {
                    return "Tray is busy";
                }
                if (ResponseCode == -5)
                {
                    return "Position disabled or operator not logged in";
                }
                if (ResponseCode == -6)
                {
                    return "Machine not in automatic mode";
                }
            }
            return null;
        }
        /// <summary>
        /// Returns stable identifiers instead of readable text. For CALL it covers only code -1, so
        /// codes -2 to -6 return null here.
        /// </summary>
        public string GetErrorToken()
        {
            if (string.IsNullOrWhiteSpace(_responseText))
            {
                return null;
            }
            if (_responseText.IndexOf("BAD_PREFIX", System.StringComparison.OrdinalIgnoreCase) > -1)
            {
                return "MachineOrBayNotValid";
            }
            if (_responseText.IndexOf("BAD_COMMAND", System.StringComparison.OrdinalIgnoreCase) > -1)
            {
                return "UnknownCommand";
            }
            if (_responseText.IndexOf("MISSING_ID", System.StringComparison.OrdinalIgnoreCase) > -1)
            {
                return "RequestIdNotPresent";
            }
            if (_responseText.IndexOf("BAD_PARAMETERS", System.StringComparison.OrdinalIgnoreCase) > -1)
            {
                return "BadNumberOfParameters";
            }

            if (Command == "CALL")
            {
                if (ResponseCode == -1)
                {
                    return "TrayNumberNotValid";
                }
            }
            return null;
        }

        private void Parse(string response)
        {
            if (string.IsNullOrWhiteSpace(response))
            {
                return;
            }
            // Example: "11|42|CALL|-3" sets RequestId to 42, Command to CALL and ResponseCode to
            // -3. Empty fields are dropped, which shifts later fields to lower indexes. A
            // non-numeric id or code makes int.Parse throw a FormatException out of the
            // constructor.
            _parts = response.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (_parts.Length > 1)
            {
                RequestId = int.Parse(_parts[1]);
            }
            if (_parts.Length > 2)
            {
                Command = _parts[2].Trim();
            }
            if (_parts.Length > 3)
            {
                ResponseCode = int.Parse(_parts[3]);
            }
        }

        public override string ToString()
        {
            return $"{Command} ({RequestId}): Response={ResponseCode}";
        }
    }
}
