/*
 * Checks SQL Server connection details by building or taking a connection string and actually
 * opening a connection. Both ValidateConnection overloads report failure through the ref error
 * string and a false result. CheckConnection normalises the string, requires Multiple Active
 * Result Sets and opens the connection, setting error to empty on success. ComposeConnectionString
 * is also public for callers that need only the string.
 */
using System;
using System.Data.SqlClient;

namespace TorvaNia.Installer.Common
{
    public class SqlServerHelper
    {
        public static bool ValidateConnection(string address, string portNo, string catalog, string userName, string password, bool encryptConnection, bool trustCertificate, ref string error)
        {
            if (string.IsNullOrEmpty(address)
                || (!string.IsNullOrEmpty(portNo) && !int.TryParse(portNo, out var _))) // User can leave port empty to use default sql port, otherwise we expect a valid number
            {
                error = "Missing SQL Server address or invalid port number";
                return false;
            }

            var connectionString = ComposeConnectionString(address, portNo, catalog, userName, password, encryptConnection, trustCertificate);

            return CheckConnection(connectionString, ref error);
        }

        public static bool ValidateConnection(string connectionString, ref string error)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                error = "Missing SQL Server connection string";
                return false;
            }

            return CheckConnection(connectionString, ref error);
        }

        /// <summary>
        /// Any exception is turned into an error message instead of propagating, including an
        /// unparsable string that SqlConnectionStringBuilder rejects.
        /// </summary>
        private static bool CheckConnection(string connectionString, ref string error)
        {
            try
            {
                // set short timeout as we send data in xml config anyway
                // don't include initial catalog  (if doesn't exists connection fail event if server is properly configured)
                var connectionStringBuilder = new SqlConnectionStringBuilder(connectionString)
                {
                    ConnectTimeout = 3,
                    InitialCatalog = string.Empty
                };

                connectionString = connectionStringBuilder.ConnectionString;

                // This reads the caller's string, so one without MultipleActiveResultSets=True
                // fails here before any network attempt. Strings from ComposeConnectionString
                // always include it.
                if (!connectionStringBuilder.MultipleActiveResultSets)
                {
                    error = "MultipleActiveResultSets has to be allowed";
                    return false;
                }

                // Success means the server accepted the login within the 3 second timeout; the
                // connection is closed when the using block ends.
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    error = string.Empty;
                    return true;
                }
            }
            catch (Exception e)
            {
                error = $"Open connection error - {e.Message}";
                return false;
            }
        }

        /// <summary>
        /// Works well with SQL Express
        /// </summary>
        public static string ComposeConnectionString(string address, string portNo, string catalog, string userName, string password, bool encryptConnection, bool trustCertificate)
        {
            // address, portNo and catalog must not be null because they are trimmed directly; user
            // name and password may be null.
            address = address.Trim();
            portNo = portNo.Trim();
            catalog = catalog.Trim();
            userName = userName?.Trim();
            password = password?.Trim();

            var port = string.IsNullOrEmpty(portNo) ? string.Empty : $",{portNo}";
            var cat = string.IsNullOrEmpty(catalog) ? string.Empty : $"Initial Catalog={catalog};";
            // An empty user name selects Windows integrated security, and the password is then
            // ignored.
            var auth = string.IsNullOrEmpty(userName) ? $"Integrated Security=True;" : $"User ID={userName};Password={password};";
            var encrypt = encryptConnection ? "Encrypt=Yes;" : string.Empty;
            var certificate = trustCertificate ? "TrustServerCertificate=Yes;" : string.Empty;

            // Example: address "srv\SQLEXPRESS", port "1433", empty catalog, no user and both
            // flags false gives "Data Source=srv\SQLEXPRESS,1433;Integrated Security=True;
            // MultipleActiveResultSets=True;".
            var connectionString = $"Data Source={address}{port};{cat}{auth} MultipleActiveResultSets=True;{encrypt}{certificate}";
            return connectionString;
        }
    }
}
