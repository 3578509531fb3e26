/*
 * SetupSettings carries a source location, a brand and a flag that forces that location.
 * SetupSettingsRepository only passes its state file path to the JsonRepositorySingle base.
 */
using Eldatix.CD.Deployment.Metadata.Repositories;
using Eldatix.CD.Installer.Bootstrapper.Models;

namespace Eldatix.CD.Installer.Bootstrapper.Models
{
    public class SetupSettingsRepository : JsonRepositorySingle<SetupSettings>
    {
        public SetupSettingsRepository(string stateFilePath) : base(stateFilePath)
        {
        }
    }

    public class SetupSettings
    {
        public string SourceLocation { get; set; }
        public string Brand { get; set; }
        public bool ForceSourceLocation { get; set; }
    }
}
