/*
 * Decides whether the text received so far for a command is a complete reply. The connection
 * marker is stripped and whitespace trimmed. LON completes once the reply mentions LON with DO or
 * DC, RDS once it mentions DO or DC, and other commands once the reply ends with OK. For every
 * command, a reply starting with e and ending with > also counts as complete.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    class AutoLockerFXResponseCheck : IAutoCribCommandResponseChecker
    {
        public bool IsComplete(string command, string response)
        {
            if (string.IsNullOrWhiteSpace(command) || string.IsNullOrWhiteSpace(response))
            {
                return false;
            }

            response = response.Replace("<Socket Connected>", String.Empty);
            response = response.Trim();
            // Only the first word of the command selects the rule.
            var commandName = command.Split(' ')[0];

            if (commandName == "LON") // LON blocked during opening door
            {
                return IsCompleteLON(response);
            }
            else if (commandName == "RDS") // RDS door response (DO; DC)
            {
                return IsCompleteRDS(response);
            }

            return response.EndsWith("OK") || CheckIsError(response);
        }

        private bool IsCompleteLON(string response)
        {
            return (response.Contains("LON") && (response.Contains("DO") || response.Contains("DC"))) || CheckIsError(response);
        }

        private bool IsCompleteRDS(string response)
        {
            return response.Contains("DO") || response.Contains("DC") || CheckIsError(response);
        }

        private bool CheckIsError(string response)
        {
            return response.StartsWith("e") && response.EndsWith(">");
        }
    }
}
