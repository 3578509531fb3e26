/*
 * Runs pre-flight checks for a SQL Server setup: whether a connection string reaches a working
 * server and database, whether a named instance is registered in the local machine's registry, and
 * whether a proposed password passes a length, banned-word and character-class policy. The three
 * static methods share only the two read-only fields below and can be called in any order.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Eldatix.CD.Manager.Gui.Helpers
{
    public static class AccessibilityHelper
    {
        public static readonly string Localhost = "localhost";

        /// <summary>
        /// Matched only against the whole password, ignoring case, so "admin" is rejected but
        /// "Admin12345" is not rejected by this list.
        /// </summary>
        public static readonly string[] BannedPasswordTerms = new string[]
        { "Password", "Admin", "Administrator", "sa", "sysadmin" };

        /// <summary>
        /// Exceptions thrown by the SqlConnection constructor, such as one for a malformed
        /// connection string, happen before the try block and reach the caller rather than becoming
        /// a result value.
        /// </summary>
        public static DatabaseServerConnectivity DatabaseServerIsAccessible(string connectionString)
        {
            using (var dbConnection = new SqlConnection(connectionString))
            {
                try
                {
                    dbConnection.Open();
                    var command = dbConnection.CreateCommand();
                    // A minimal query checks that the opened connection can actually run a
                    // command.
                    command.CommandText = "SELECT 1";
                    command.ExecuteScalar();
                    return DatabaseServerConnectivity.Accessible;
                }
                catch (SqlException ex)
                {
                    // SQL Server error numbers are mapped to specific results; any other
                    // SqlException, and any non-SQL exception, is reported as Inaccessible.
                    if (ex.Number == 18456)
                    {
                        return DatabaseServerConnectivity.LoginFailed;
                    }

                    if (ex.Number == 4060)
                    {
                        return DatabaseServerConnectivity.IncorrectDatabaseName;
                    }

                    return DatabaseServerConnectivity.Inaccessible;
                }
                catch (Exception)
                {
                    return DatabaseServerConnectivity.Inaccessible;
                }
            }
        }

        /// <summary>
        /// Compares registered instance names case-insensitively against the given name; a null or
        /// blank name returns false without touching the registry.
        /// </summary>
        public static bool SQLInstanceAlreadyExists(string instanceNameToCheck)
        {
            if (string.IsNullOrWhiteSpace(instanceNameToCheck))
            {
                return false;
            }

            bool foundInstanceName = false;
            // The first pass reads the view that matches the operating system's bitness.
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
            RegistryKey instanceKey = hklm.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL");
            if (instanceKey != null)
            {
                foreach (var instanceName in instanceKey.GetValueNames())
                {
                    if (instanceName.Equals(instanceNameToCheck, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foundInstanceName = true;
                        break;
                    }
                }
                instanceKey.Close();
            }
            hklm.Close();

            // A second pass runs only on a 64-bit OS and only if the first found nothing; it
            // searches the Wow6432Node key, where 32-bit installs register their instances.
            if (!foundInstanceName && Environment.Is64BitOperatingSystem)
            {
                var hklm64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var instanceKey64 = hklm64.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL");
                if (instanceKey64 != null)
                {
                    foreach (var instanceName in instanceKey64.GetValueNames())
                    {
                        if (instanceName.Equals(instanceNameToCheck, StringComparison.InvariantCultureIgnoreCase))
                        {
                            foundInstanceName = true;
                            break;
                        }
                    }
                    instanceKey64.Close();
                }
                hklm64.Close();
            }

            return foundInstanceName;
        }

        /// <summary>
        /// Rejects a password in stages: blank, then 8 characters or fewer, then an exact banned
        /// term, "localhost" or the current Windows user name, and finally fewer than three of four
        /// character classes.
        /// </summary>
        public static bool PasswordIsStrongEnough(string password)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                return false;
            }

            // 1
            if (password.Length <= 8)
                return false;

            // 2
            if (Array.Exists(BannedPasswordTerms, item => StringComparer.OrdinalIgnoreCase.Equals(item, password)))
                return false;
            if (password.Equals(Localhost, StringComparison.OrdinalIgnoreCase))
                return false;

            string[] split = WindowsIdentity.GetCurrent().Name.Split('\\');

            if (split.Count() == 2 && password.Equals(split[1], StringComparison.OrdinalIgnoreCase))
                return false;
            if (split.Count() == 1 && password.Equals(split[0], StringComparison.OrdinalIgnoreCase))
                return false;

            // 3
            int testsPassed = 0;
            // Each class counts once however many matching characters appear; for example
            // "Blue7sky9x" has upper, lower and digits, giving 3 and passing, while "abcdefghij1"
            // has only 2.
            if (Regex.IsMatch(password, "[A-Z]+"))
                testsPassed++;
            if (Regex.IsMatch(password, "[a-z]+"))
                testsPassed++;
            if (Regex.IsMatch(password, "[0-9]+"))
                testsPassed++;
            if (Regex.IsMatch(password, "[^A-Za-z0-9]+")) // Special chars
                testsPassed++;

            if (testsPassed < 3)
                return false;

            return true;
        }
    }
}
