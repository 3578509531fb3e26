/*
 * Binds one SetupSettings record to a Setup.state file in a directory the caller supplies, rather
 * than a fixed data folder.
 */
using Eldatix.CD.Deployment.Metadata.Repositories;
using System.IO;

namespace Eldatix.CD.Manager.Common.Repositories
{
    public class SetupSettingsRepository : JsonRepositorySingle<SetupSettings>
    {
        public const string FileName = "Setup.state";
        public SetupSettingsRepository(string directoryPath) : base(Path.Combine(directoryPath, FileName))
        {
        }
    }

    public class SetupSettings
    {
        public string SourceLocation { get; set; }
        public bool ForceSourceLocation { get; set; }
        /// <summary>
        /// Nullable, so the stored value can be absent as well as true or false.
        /// </summary>
        public bool? IsServerMode { get; set; }
    }
}
