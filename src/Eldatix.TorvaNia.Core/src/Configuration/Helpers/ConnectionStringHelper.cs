/*
 * In DEBUG builds, appends the current git branch to the database name inside a connection string.
 * It also extracts that database name, and decrypts values stored with a "base64;" prefix using
 * machine-scoped Windows data protection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Eldatix.TorvaNia.Configuration.Helpers
{
    class ConnectionStringHelper
    {
        private const string _prefix = "base64;";

        /// <summary>
        /// Calls to this method are compiled away in non-DEBUG builds, so the caller's string stays
        /// as it was. Any failure below, including git not being found, is swallowed with the same
        /// result.
        /// </summary>
        [Conditional("DEBUG")]
        public static void UpdateDatabaseName(ref string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return;
            }

            try
            {
                // Try to run git to get current branch name.
                var git = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        UseShellExecute = false,
                        WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        RedirectStandardError = true,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        FileName = "git.exe",
                        Arguments = "rev-parse --abbrev-ref HEAD"
                    }
                };
                git.Start();

                // Waits at most two seconds for git; on timeout the process is killed and the
                // string is not changed.
                if (git.WaitForExit(2000))
                {
                    var branch = git.StandardOutput.ReadLine();
                    if (String.IsNullOrWhiteSpace(branch))
                        return;

                    // Keeps only the last path segment, e.g. "feature/login" becomes "login".
                    branch = branch.Split('/').Last();

                    // Replace database name part of connection string
                    var databaseName = GetDatabaseName(connectionString);
                    if (databaseName == null)
                        return;

                    // Every occurrence of "=" plus the name is rewritten, e.g. "Initial
                    // Catalog=Shop" with branch "login" becomes "Initial Catalog=Shop_login".
                    connectionString = connectionString.Replace("=" + databaseName, "=" + databaseName + "_" + branch);
                }
                else
                {
                    git.Kill();
                }
            }
            catch { }
        }

        public static string GetDatabaseName(string connectionString)
        {
            // Takes the first ';' segment whose lower-cased text contains "initial catalog" and
            // returns the text after its last '='. For example, "Data Source=x;Initial
            // Catalog=Shop" yields "Shop"; with no such segment the result is null.
            var databaseNameString = connectionString.Split(';').FirstOrDefault(x => x.ToLower().Contains("initial catalog"));
            return databaseNameString == null ? null : databaseNameString.Split('=').Last();
        }

        public static string UnprotectData(string data)
        {
            // Null, empty or unprefixed values are returned unchanged.
            if (string.IsNullOrEmpty(data) || !data.StartsWith(_prefix))
            {
                return data;
            }

            // The text after the prefix must be valid Base64, otherwise FormatException is thrown.
            // LocalMachine scope ties decryption to the machine that protected the data.
            var unprotectedBytes = System.Security.Cryptography.ProtectedData.Unprotect(
                Convert.FromBase64String(data.Substring(_prefix.Length)),
                null,
                System.Security.Cryptography.DataProtectionScope.LocalMachine);

            return System.Text.Encoding.UTF8.GetString(unprotectedBytes);
        }
    }
}
