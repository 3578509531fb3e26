/*
 * Names the fixed platform package ids and groups them into sets for each deployment role;
 * GetPackageType in ZipArchiveExtensions maps six of these ids straight to a package type.
 */
using System.Linq;

namespace Eldatix.CD.Manager.Pkg.Repository
{
    public class PlatformPackages
    {
		public const string PlatformTools = "CD.Platform.Tools";
		public const string PlatformRuntime = "CD.Platform.Runtime";
		public const string Manager = "CD.Manager";

		public const string DesktopAdminClient = "CD.Platform.Desktop.AdminClient";

		public const string DesktopClientHost = "CD.Platform.Desktop.ClientHost";
		public const string CPlusPlusPrerequisite = "AP.Prerequisite.VCRedist20013x64";
		
		public const string DesktopServerHost = "CD.Platform.Desktop.ServerHost";
		public const string ApStoreModule = "AP.Store.Module";
		public const string UpdateAgentModule = "AP.UpdateAgent.Module";

		public static readonly string[] Platform = {PlatformRuntime, PlatformTools };

		public static readonly string[] DesktopClient = {DesktopClientHost, CPlusPlusPrerequisite};

		public static readonly string[] DesktopServer = { DesktopServerHost, ApStoreModule };

		public static readonly string[] DesktopManagement = { DesktopAdminClient };
		
		public static readonly string[] AdditionalServerModePackages = {Manager};

		/// <summary>
		/// This is declared after the arrays it combines because static fields are initialized in
		/// textual order; Union also removes duplicate ids.
		/// </summary>
		public static readonly string[] DesktopAll = DesktopClient.Union(DesktopServer).Union(DesktopManagement).ToArray();
    }
}
