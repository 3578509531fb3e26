/*
 * Static helpers for process-wide facts: the assembly file version and a packed numeric form of
 * it, whether MongoDB or CosmosDB is used, and host names taken from the WEBSITE_DEPLOYMENT_ID and
 * WEBSITE_INSTANCE_ID environment variables. Each environment lookup tries the process scope
 * before the machine scope. The database choice reads MongoDbSettings, ConnectivitySettings and
 * DocumentDbSettings.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Eldatix.TorvaNia.Configuration
{
    public static class ApplicationConfiguration
    {
        private const string WebSiteDeploymentIdEnvironmentVariableName = "WEBSITE_DEPLOYMENT_ID";
        private const string WebSiteInstanceIdEnvironmentVariableName = "WEBSITE_INSTANCE_ID";

        private static string _applicationVersion;

        public static int? GetNumericApplicationVersion()
        {
            if (!Version.TryParse(GetApplicationVersion(), out var version))
            {
                return null;
            }

            return version.Major << 16 | version.Minor;
        }

        public static string GetApplicationVersion()
        {
            if (!string.IsNullOrEmpty(_applicationVersion))
            {
                return _applicationVersion;
            }

            // A null Location returns null without caching. Otherwise FileVersion is stored in
            // _applicationVersion, but a null or empty FileVersion fails the check above, so the
            // next call reads it again.
            var location = Assembly.GetExecutingAssembly().Location;

            return location is not null
                ? _applicationVersion = FileVersionInfo.GetVersionInfo(location).FileVersion
                : null;
        }

        /// <summary>
        /// Gets a value indicating whether MongoDB should be used. Using MongoDB can be forced by setting MongoDb._settings.Force = true.
        /// </summary>
        public static bool UseMongoDb => (MongoDbSettings.Instance?.Force ?? false) || (ConnectivitySettings.Instance.IsOnPremise && (DocumentDbSettings.Instance?.Force != true));

        /// <summary>
        /// Gets a value indicating whether CosmosDB should be used. Using CosmosDB can be forced by setting DocumentDb._settings.Force = true.
        /// </summary>
        public static bool UseCosmosDb => !UseMongoDb;

        /// <summary>
        /// With WEBSITE_DEPLOYMENT_ID set, returns the part before the first "__", e.g.
        /// "shopapp__staging" gives "shopapp", and a value without "__" comes back whole. Otherwise
        /// returns the machine name, with DEPLOYMENT_PURPOSE appended in parentheses when that is
        /// non-null, e.g. "HOST01 (test)".
        /// </summary>
        public static string GetMachineName()
        {
            var machineName = Environment.GetEnvironmentVariable(WebSiteDeploymentIdEnvironmentVariableName, EnvironmentVariableTarget.Process)
                ?? Environment.GetEnvironmentVariable(WebSiteDeploymentIdEnvironmentVariableName, EnvironmentVariableTarget.Machine);

            if (machineName != null)
            {
                return machineName.Split(new[] { "__" }, StringSplitOptions.None).FirstOrDefault();
            }

            var purpose = EnvironmentSettings.Instance.DEPLOYMENT_PURPOSE;

            return purpose == null
                ? Environment.MachineName
                : $"{Environment.MachineName} ({purpose ?? "production"})";
        }

        /// <summary>
        /// Returns the second "__" segment of WEBSITE_DEPLOYMENT_ID: "shopapp__staging" gives
        /// "staging", "a__b__c" gives "b", and a value with no "__" gives "----". Null when the
        /// variable is absent.
        /// </summary>
        public static string GetSlotName()
        {
            var deploymentId = Environment.GetEnvironmentVariable(WebSiteDeploymentIdEnvironmentVariableName, EnvironmentVariableTarget.Process)
                ?? Environment.GetEnvironmentVariable(WebSiteDeploymentIdEnvironmentVariableName, EnvironmentVariableTarget.Machine);

            return deploymentId == null
                ? null
                : deploymentId.Split(new[] { "__" }, StringSplitOptions.None).Skip(1).FirstOrDefault() ?? "----";
        }

        /// <summary>
        /// First four characters of WEBSITE_INSTANCE_ID; shorter values come back whole, and an
        /// absent variable gives null.
        /// </summary>
        public static string GetInstanceName()
        {
            var instanceId = Environment.GetEnvironmentVariable(WebSiteInstanceIdEnvironmentVariableName, EnvironmentVariableTarget.Process)
                ?? Environment.GetEnvironmentVariable(WebSiteInstanceIdEnvironmentVariableName, EnvironmentVariableTarget.Machine);

            return instanceId == null
                ? null
                : new string(instanceId.Take(4).ToArray());
        }

        public static TimeSpan ReportsInterval { get; } = TimeSpan.FromHours(6);

        public static TimeSpan MaintenanceInterval { get; } = TimeSpan.FromHours(2);

        public static TimeSpan DailyUseOperationsInterval { get; } = TimeSpan.FromHours(1);

        public static TimeSpan CheckInterval { get; } = TimeSpan.FromMinutes(30);

        public static TimeSpan TasksInterval { get; } = TimeSpan.FromSeconds(10);

        public static TimeSpan NotificationInterval { get; } = TimeSpan.FromSeconds(30);
    }
}
