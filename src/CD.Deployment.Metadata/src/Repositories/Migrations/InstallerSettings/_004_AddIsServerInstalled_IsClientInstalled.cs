/*
 * Revision 4 adds IsServerInstalled and IsClientInstalled to the settings object, setting each
 * from whether a known executable exists at a fixed path on this machine.
 */
using Newtonsoft.Json;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories.Migrations.InstallerSettings
{
    [JsonMigration(typeof(Entities.InstallerSettings))]
    class _004_AddIsServerInstalled_IsClientInstalled : JsonMigrationSingle
    {
        protected override JObject MigrateData(JObject jObject)
        {
            var isClientInstalled = IsClientInstalled();
            // Either of the two server paths counts as installed.
            var isServerInstalled = IsServerVersion16Installed() || IsServerVersion17Installed();
            // The flags reflect the machine when the migration runs, and it runs again on each
            // load until the file is saved at the new revision. JObject.Add throws if either
            // property already exists.
            jObject.Add(new JProperty(nameof(Entities.InstallerSettings.IsServerInstalled), isServerInstalled));
            jObject.Add(new JProperty(nameof(Entities.InstallerSettings.IsClientInstalled), isClientInstalled));

            return jObject;
        }

        private static bool IsServerVersion16Installed()
        {
            return File.Exists(@"C:\Program Files\Adveon Tool Library\Service\Eldatix.CD.Host.Desktop.exe");
        }

        private static bool IsServerVersion17Installed()
        {
            return File.Exists(@"c:\ProgramData\Adveon Tool Library\Server\Eldatix.CD.Host.Desktop.exe");
        }

        private static bool IsClientInstalled()
        {
            return File.Exists(@"c:\ProgramData\Adveon Tool Library\Client\AP.Presentation.Application.exe");
        }

        public override int Revision { get; } = 4;
    }
}
