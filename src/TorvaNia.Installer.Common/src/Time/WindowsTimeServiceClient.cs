/*
 * Reads the Windows Time service's last successful synchronisation time by running w32tm /query
 * /status and parsing its text output. ExecuteQuery starts the tool without a window, captures
 * standard output, and returns null if starting or reading fails. GetLastSuccessfullSyncDateTime
 * returns null when the output lacks the expected labels or the date does not parse.
 */
using System;
using System.Diagnostics;

namespace TorvaNia.Installer.Common.Time
{
    public class WindowsTimeServiceClient
    {
        /// <summary>
        /// Tool Name.
        /// </summary>
        public const string ToolName = "W32tm";

        /// <summary>
        /// Execute Query.
        /// </summary>
        /// <param name="parameters">Parameters Passed to w32tm.exe.</param>
        /// <returns>Output result of query.</returns>
        private static string ExecuteQuery(string parameters)
        {
            try
            {
                var query = new ProcessStartInfo(ToolName, parameters);
                query.UseShellExecute = false;
                query.RedirectStandardOutput = true;
                query.CreateNoWindow = true;                

                using (var tool = Process.Start(query))
                {
                    // ReadToEnd returns only once the tool closes its output, so this call blocks
                    // until w32tm has finished writing.
                    var output = tool?.StandardOutput.ReadToEnd();
                    tool?.Close();

                    return output;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
            return null;
        }

        public static DateTime? GetLastSuccessfullSyncDateTime()
        {
            var response = ExecuteQuery(" /query /status");
            if (response == null || !response.Contains("Last Successful Sync Time: ") || !response.Contains("\nSource:"))
            {
                return null;
            }

            var startOfLastSuccessfullSyncTime = response.LastIndexOf("Last Successful Sync Time: ", StringComparison.Ordinal) + "Last Successful Sync Time: ".Length;
            var trimedStartResponse = response.Substring(startOfLastSuccessfullSyncTime);            
            // The text kept runs from just after the last sync-time label up to the last
            // "\nSource:". The carriage return left at its end is whitespace that
            // DateTime.TryParse skips.
            var timeString = trimedStartResponse.Remove(trimedStartResponse.LastIndexOf("\nSource:", StringComparison.Ordinal));            
            // Parsing uses the current culture's date and time formats.
            var parseSuccess = DateTime.TryParse(timeString, out var lastSuccessfulSyncDateTime);
            if (!parseSuccess)
            {
                return null;
            }

            return lastSuccessfulSyncDateTime;
        }
    }
}
