/*
 * Holds service base URIs, SQL and proxy credentials and the on-premise flag under the
 * "Connectivity" section name. The SQL connection string and proxy password pass through
 * ConnectionStringHelper.UnprotectData when set. For an on-premise install outside Docker, Init
 * appends a local .mdf attach path when that file exists, and GetDatabasePath builds the same
 * path.
 */
using Eldatix.TorvaNia.Configuration.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Eldatix.TorvaNia.Configuration
{
    public class ConnectivitySettings : Settings<ConnectivitySettings>
    {
		private string _sqlConnectionString;
		private string _proxyPassword;

		public static ConnectivitySettings Instance => _settings.Get();

		public ConnectivitySettings() : base("Connectivity", null, true) { }

		public override void Init()
		{
			base.Init();

			// A zero or negative size falls back to 256 * 1024 = 262144. This runs after
			// base.Init, so it sees the values that call leaves.
			StreamContentBufferSize = StreamContentBufferSize > 0 ? StreamContentBufferSize : 256 * 1024;

			if (IsOnPremise && !EnvironmentSettings.Instance.IsDocker)
			{
				UpdateDatabaseConnectionStringWithFileAttach(this);
			}
		}

		public string BaseUri { get; set; }

		public string[] AlternativeBaseUris { get; set; }

		public string SqlConnectionString
		{
			get { return _sqlConnectionString; }
			// Stores the helper's output, so the getter returns the unprotected value rather than
			// the raw one. Every assignment goes through this, including the one the attach step
			// makes.
			set { _sqlConnectionString = ConnectionStringHelper.UnprotectData(value); }
		}

		public string ApexAPIBaseUri { get; set; }

		public string StockOptimizationUri { get; set; }

		public string StockOptimizationSimulationUri { get; set; }

		public string InstallersBaseUri { get; set; }

		public string AdministrationBaseUri { get; set; }

		public string[] AdministrationAlternativeBaseUris { get; set; }

		/// <summary>
		/// Lists the primary URI first, then the alternatives, and Union removes duplicates. Null
		/// alternatives give just the primary, and a null primary stays as a null entry.
		/// </summary>
		public IEnumerable<string> AllAdministrationBaseUris => new[] { AdministrationBaseUri }.Union(AdministrationAlternativeBaseUris ?? new string[0]);

		public string ManagementBaseUri { get; set; }

		public string[] ManagementAlternativeBaseUris { get; set; }

		public IEnumerable<string> AllManagementBaseUris => new[] { ManagementBaseUri }.Union(ManagementAlternativeBaseUris ?? new string[0]);

		public string ShopFloorInterfaceBaseUri { get; set; }

		public string[] ShopFloorInterfaceAlternativeBaseUris { get; set; }

		public IEnumerable<string> AllShopFloorInterfaceBaseUris => new[] { ShopFloorInterfaceBaseUri }.Union(ShopFloorInterfaceAlternativeBaseUris ?? new string[0]);

		public string VendorIntegrationBaseUri { get; set; }

		public string ReportingIntegrationBaseUri { get; set; }

		public string DeviceId { get; set; }

		public bool IsOnPremise { get; set; }

		public string ShortName { get; set; }

		public string ProxyHost { get; set; }

		public string ProxyPort { get; set; }

		public string ProxyUserName { get; set; }

		public string ProxyPassword
		{
			get { return _proxyPassword; }
			set { _proxyPassword = ConnectionStringHelper.UnprotectData(value); }
		}

		public string ProxyBypassAddresses { get; set; }

		public int StreamContentBufferSize { get; set; }

		public string PDFExportServiceUrl { get; set; }

		public string[] AlternativePDFExportServiceUrls { get; set; }

		public string UserAnonymizationUri { get; set; }

		public string[] SignalRCoreHubAlternativePaths { get; set; }

		public ModuleSettings StockAdministration { get; set; }

		public ModuleSettings Synchronization { get; set; }

		/// <summary>
		/// Null unless on-premise. Otherwise returns the same user-profile .mdf path that Init
		/// checks before attaching, e.g. database "Stock" gives "&lt;profile&gt;\Stock.mdf".
		/// </summary>
		public string GetDatabasePath()
		{
			if (!IsOnPremise)
			{
				return null;
			}

			var database = ConnectionStringHelper.GetDatabaseName(SqlConnectionString);

			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), $"{database}.mdf");
		}

		/// <summary>
		/// A null, empty or non-numeric ProxyPort gives 0, because a failed TryParse leaves port at
		/// 0; "8080" gives 8080.
		/// </summary>
		public int GetProxyPort()
		{
			int.TryParse(ProxyPort, out var port);

			return port;
		}

		private static void UpdateDatabaseConnectionStringWithFileAttach(ConnectivitySettings current)
		{
			if (string.IsNullOrEmpty(current.SqlConnectionString))
			{
				return;
			}

			var database = ConnectionStringHelper.GetDatabaseName(current.SqlConnectionString);

			var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), $"{database}.mdf");

			// Appends only when the file exists, e.g. "Server=.;Database=Stock" becomes
			// "Server=.;Database=Stock;AttachDbFilename=<profile>\Stock.mdf". An empty connection
			// string was already left alone above.
			if (File.Exists(filePath))
			{
				current.SqlConnectionString = $"{current.SqlConnectionString};AttachDbFilename={filePath}";
			}
		}

		private static ConnectivitySettings _settings = new ConnectivitySettings();
	}
}
