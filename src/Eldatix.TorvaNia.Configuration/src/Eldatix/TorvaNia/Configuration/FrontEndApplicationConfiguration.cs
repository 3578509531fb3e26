/*
 * Holds front-end settings under the "ApplicationConfiguration" section name: base and identity
 * server URIs, proxy values, brand ids, themes, storage and cache connection strings, and
 * telemetry. The constructor copies the Application Insights key, endpoints and connection string
 * from ApplicationInsightsSettings.Instance into the AppInsights* properties and into a new
 * Telemetry sink. Those values are therefore taken once, when this object is built. Brands and
 * AllIdentityServerBaseUris are computed again on each read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Eldatix.TorvaNia.Configuration
{
    public class FrontEndApplicationConfiguration : Settings<FrontEndApplicationConfiguration>
    {
        public static FrontEndApplicationConfiguration Instance => _settings.Get();

        /// <summary>
        /// The base constructor runs before this body. Telemetry gets only an Application Insights
        /// sink, so Telemetry.Datadog stays null unless assigned later.
        /// </summary>
        public FrontEndApplicationConfiguration() : base("ApplicationConfiguration", null, true)
        {
            AppInsightsKey = ApplicationInsightsSettings.Instance.Key;
            AppInsightsIngestionEndpoint = ApplicationInsightsSettings.Instance.IngestionEndpoint;
            AppInsightsLiveEndpoint = ApplicationInsightsSettings.Instance.LiveEndpoint;
            AppInsightsConnectionString = ApplicationInsightsSettings.Instance.ConnectionString;

            Telemetry = new TelemetrySettings
            {
                ApplicationInsights = new AppInsightsSinkSettings
                {
                    InstrumentationKey = AppInsightsKey,
                    IngestionEndpoint = AppInsightsIngestionEndpoint,
                    LiveEndpoint = AppInsightsLiveEndpoint,
                    ConnectionString = AppInsightsConnectionString,
                },
            };
        }

        public bool IsOnPremise { get; set; }

        public string BaseUri { get; set; }

        public string[] AlternativeBaseUris { get; set; }

        public string IdentityServerBaseUri { get; set; }

        public string[] IdentityServerAlternativeBaseUris { get; set; }

        /// <summary>
        /// Union keeps first-seen order and drops duplicates. For example, primary "A",
        /// alternatives ["B", "A"] and ReverseProxyUri "P/" give A, B, P. Trailing slashes are
        /// trimmed from the proxy URI only.
        /// </summary>
        public IEnumerable<string> AllIdentityServerBaseUris => 
            new[] { IdentityServerBaseUri }
                .Union(IdentityServerAlternativeBaseUris ?? Array.Empty<string>())
                .Union(string.IsNullOrEmpty(EnvironmentSettings.Instance.ReverseProxyUri)
                    ? Array.Empty<string>()
                    : new[] { EnvironmentSettings.Instance.ReverseProxyUri.TrimEnd('/') });

        public string ProxyHost { get; set; }

        public string ProxyPort { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }

        public int? BrandId { get; set; }

        public int[] BrandIds { get; set; }

        /// <summary>
        /// BrandId comes first when set, then BrandIds, and Concat keeps duplicates. BrandId 3 with
        /// BrandIds [1, 3] gives [3, 1, 3], and both null give an empty array.
        /// </summary>
        public IReadOnlyCollection<int> Brands => (BrandId.HasValue ? new[] { BrandId.Value } : new int[0]).Concat(BrandIds ?? new int[0]).ToArray();

        public UriTheme[] UriThemes { get; set; }

        /// <summary>
        /// Unlike ApplicationConfiguration.GetApplicationVersion, this reads the file version on
        /// every call without caching; it gives null when Location is null.
        /// </summary>
        public static string GetApplicationVersion()
        {
            var location = Assembly.GetExecutingAssembly().Location;

            return location != null
                ? FileVersionInfo.GetVersionInfo(location).FileVersion
                : null;
        }

        public string AzureBlobConnectionString { get; set; }

        public string RedisCacheConnectionString { get; set; }

        public string AppInsightsKey { get; set; }

        public string AppInsightsIngestionEndpoint { get; set; }

        public string AppInsightsLiveEndpoint { get; set; }

        public string AppInsightsConnectionString { get; set; }

        public EbbotSettings Ebbot { get; set; }

        public TelemetrySettings Telemetry { get; set; }

        private static FrontEndApplicationConfiguration _settings = new FrontEndApplicationConfiguration();
    }
}
