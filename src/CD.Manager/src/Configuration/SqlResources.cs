/*
 * Derives SQL Server connection settings from a list of deployment resources. On construction,
 * Load takes the managed flag from the first resource. Auth mode, credentials, server and instance
 * come from the first parseable connection string, with defaults when none exists. Setters that
 * change auth, credentials, server or instance rebuild every resource's connection string through
 * UpdateConnectionStrings. The IsDbManaged setter only sets each resource's IsManaged flag.
 * GetConnectionString builds a string from the current property values, optionally naming a
 * database.
 */
using Eldatix.CD.Deployment.Contract.Module;
using Eldatix.CD.Manager.Extensions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Eldatix.CD.Manager.Configuration
{
    public class SqlResources : ISqlResources
    {
        /// <summary>
        /// Enumerated again by Load and by every connection string update, and the resources in it
        /// are changed in place.
        /// </summary>
        private readonly IEnumerable<Resource> _resources;

        public const string Localhost = "localhost";
        public const string DefaultInstanceName = "bramenia";

        private bool _isDbManaged;
        private bool _isIntegratedAuth;
        private string _dbUsername;
        private string _dbPassword;
        private string _dbServerName;
        private string _dbInstanceName;

        public SqlResources(IEnumerable<Resource> resources)
        {
            _resources = resources;

            Load();
        }

        private void Load()
        {
            List<SqlConnectionStringBuilder> sqlCsList;

            // Backward campatability with package.json 'resources' element as string[],
            // which resulted in exceptions from earlier deployment code.              
            try
            {
                // Resources with a null connection string are skipped. If any remaining string
                // fails to parse, all parsed entries are dropped and the list is empty.
                sqlCsList = _resources
                    .Where(i => i.ConnectionString != null)
                    .Select(i => new SqlConnectionStringBuilder(i.ConnectionString))
                    .ToList();
            }
            catch (Exception)
            {
                sqlCsList = new List<SqlConnectionStringBuilder>();
            }

            // With no resources at all, the database counts as managed.
            _isDbManaged = _resources.FirstOrDefault()?.IsManaged ?? true;
            _isIntegratedAuth = sqlCsList?.FirstOrDefault()?.IntegratedSecurity ?? true;
            _dbPassword = sqlCsList?.FirstOrDefault()?.Password;
            // Uses the parsed user when there is one, else "sa" only for a managed database with
            // SQL auth. This relies on the two fields set just above, so the order of these
            // assignments matters.
            _dbUsername = sqlCsList?.FirstOrDefault()?.UserID ?? (IsDbManaged && !IsIntegratedAuth ? "sa" : null);
            // With DataSource "db01\bramenia" the server is "db01" and the instance "bramenia".
            // Without a backslash, for example "db01", the server is "db01" and the instance is empty (default instance).
            _dbServerName = sqlCsList?.FirstOrDefault()?.DataSource?.Split('\\').FirstOrDefault() ?? (IsDbManaged ? Localhost : null);
            var dataSource = sqlCsList?.FirstOrDefault()?.DataSource;
            // A null DataSource gives "bramenia". Otherwise the last segment after the first
            // backslash is used, for example "a\b\c" gives "c", and "db01" gives an empty name.
            _dbInstanceName = dataSource == null ? DefaultInstanceName : dataSource.Split('\\').Skip(1).LastOrDefault() ?? string.Empty;
        }

        public string GetConnectionString()
        {
            return GetConnectionString(null);
        }

        /// <summary>
        /// Shares server, instance and credentials across resources and adds only the resource's
        /// name as InitialCatalog. Any exception yields null, which UpdateConnectionStrings treats
        /// as leaving the resource unchanged.
        /// </summary>
        public string GetConnectionString(Resource resource)
        {
            try
            {
                // A managed database always targets localhost through the DbServerName getter,
                // giving for example "localhost\bramenia".
                var cs = new SqlConnectionStringBuilder
                {
                    DataSource = string.IsNullOrEmpty(DbInstanceName) ? DbServerName : DbServerName + "\\" + DbInstanceName,
                    IntegratedSecurity = IsIntegratedAuth
                };

                if (!string.IsNullOrEmpty(resource?.Name))
                {
                    cs.InitialCatalog = resource.Name;
                }

                // Credentials are added only for SQL auth, and each one only when non-empty.
                if (!IsIntegratedAuth)
                {
                    if (!string.IsNullOrEmpty(DbUsername))
                    {
                        cs.UserID = DbUsername;
                    }

                    if (!string.IsNullOrEmpty(DbPassword))
                    {
                        cs.Password = DbPassword;
                    }
                }

                return cs.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Every resource gets a string with its own Name as database.
        /// </summary>
        public void UpdateConnectionStrings()
        {
            _resources.ForEach(r =>
            {
                var cs = GetConnectionString(r);
                if (!string.IsNullOrEmpty(cs))
                {
                    r.ConnectionString = cs;
                }
            });
        }

        #region ISqlResources

        /// <summary>
        /// Sets IsManaged on every resource. Unlike the other setters, it does not call
        /// UpdateConnectionStrings.
        /// </summary>
        public bool IsDbManaged
        {
            get => _isDbManaged;
            set
            {
                if (_isDbManaged != value)
                {
                    _isDbManaged = value;
                    _resources.ForEach(r => { r.IsManaged = value; });
                }
            }
        }

        public bool IsIntegratedAuth
        {
            get => _isIntegratedAuth;
            set
            {
                // Each setter acts only when the value really changes, so assigning the same value
                // causes no rebuild.
                if (_isIntegratedAuth != value)
                {
                    _isIntegratedAuth = value;
                    UpdateConnectionStrings();
                }
            }
        }

        public string DbUsername
        {
            get => _dbUsername;
            set
            {
                if (_dbUsername != value)
                {
                    _dbUsername = value;
                    UpdateConnectionStrings();
                }
            }
        }

        public string DbPassword
        {
            get => _dbPassword;
            set
            {
                if (_dbPassword != value)
                {
                    _dbPassword = value;
                    UpdateConnectionStrings();
                }
            }
        }

        public string DbServerName
        {
            // A managed database always reports localhost; the stored name is kept for when
            // management is switched off.
            get => IsDbManaged ? Localhost : _dbServerName;
            set
            {
                if (_dbServerName != value)
                {
                    _dbServerName = value;
                    UpdateConnectionStrings();
                }
            }
        }

        public string DbInstanceName
        {
            get => _dbInstanceName;
            set
            {
                if (_dbInstanceName != value)
                {
                    _dbInstanceName = value;
                    UpdateConnectionStrings();
                }
            }
        }

        #endregion ISqlResources
    }
}
