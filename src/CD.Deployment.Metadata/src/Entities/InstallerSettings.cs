using Eldatix.CD.Deployment.Metadata.Repositories;

namespace Eldatix.CD.Deployment.Metadata.Entities
{
    public interface IInstallerSettings
    {
        string SourceLocation { get; set; }

        string Language { get; set; }

        bool IsServerMode { get; set; }

        bool IsServerInstalled { get; set; }

        bool IsClientInstalled { get; set; }

        bool? AutomaticStart { get; set; }

        ServerUri ServerUrl { get; set; }

        ServiceAccountType ServiceAccountType { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        bool SuppressErrorDialog { get; set; }

        bool SequentialPackageDownload { get; set; }

        int? PackageDownloadRetryCount { get; set; }
    }

    public class InstallerSettings : IInstallerSettings
    {
        public string SourceLocation { get; set; }

        public string Language { get; set; }

        public bool IsServerMode { get; set; }

        public bool IsServerInstalled { get; set; }

        public bool IsClientInstalled { get; set; }

        public bool? AutomaticStart { get; set; }

        public ServerUri ServerUrl { get; set; }

        public ServiceAccountType ServiceAccountType { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Kept in memory only; migration 3 removed it from Installer.state.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Password { get; set; }

        public bool SuppressErrorDialog { get; set; }

        public bool SequentialPackageDownload { get; set; }

        public int? PackageDownloadRetryCount { get; set; }
    }
}
