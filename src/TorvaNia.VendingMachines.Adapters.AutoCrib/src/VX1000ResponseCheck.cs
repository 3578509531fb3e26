/*
 * Decides when a device reply to a command is complete, by matching the reply against a regex
 * chosen by the command's first word.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    internal class VX1000ResponseCheck : IAutoCribCommandResponseChecker
    {
        private static Dictionary<string, string> _CmdToResponse = new Dictionary<string, string>
        {
            { "LON", "DO" },
            { "RDS", "(.|\\n)*RDS-(DC|DO)-OK(.|\\n)*" },
            { "RSA", "(.|\\n)*RSA(.|\\n)*L\\s{1}c(.|\\n)*S1\\s{1}c(.|\\n)*B\\s{1}c(.|\\n)*"},
            { "RCS", "(.|\\n)*RCS-(CC|CI|CE)" },
            { "CAL", "(.|\\n)*CAL (L|S1)-OK(.|\\n)*MC" },
            { "TST", "(.|\\n)*TST (L|S1)-OK\\s*(L|S1)\\s{1}(.|\\n)*MC" },
            { "FET", "FET(.|\\n)*-OK(.|\\n)*MC" }
        };

        public bool IsComplete(string command, string response)
        {
            if (string.IsNullOrWhiteSpace(command) || string.IsNullOrWhiteSpace(response))
            {
                return false;
            }
            // Uses the first space-separated word as the key, so "FET 1A2 3" uses the FET pattern.
            // Unknown commands are never complete.
            var cmd = command.Split(new[] { ' ' })[0];
            // Regex.IsMatch searches anywhere in the reply, so "LON" completes as soon as "DO"
            // appears.
            return _CmdToResponse.ContainsKey(cmd) && Regex.IsMatch(response, _CmdToResponse[cmd]);
        }
    }
}
