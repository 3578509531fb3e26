/*
 * Revision 2 replaces the StandaloneMode setting with its inverse, IsServerMode.
 */
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories.Migrations.InstallerSettings
{
    [JsonMigration(typeof(Entities.InstallerSettings))]
    class _002_IsStandaloneModeToIsServerMode : JsonMigrationSingle
    {
        protected override JObject MigrateData(JObject jObject)
        {
            const string isServerMode = nameof(Entities.InstallerSettings.IsServerMode);
            const string standaloneMode = "StandaloneMode";

            var standaloneModeProperty = jObject.Property(standaloneMode);

            if (standaloneModeProperty != null)
            {
                var standaloneModeValue = standaloneModeProperty.Value?.Value<string>();
                // The value is read as text: "True" gives IsServerMode false, while "False" or
                // unparseable text gives true. With no StandaloneMode at all, IsServerMode is set
                // to false, and any existing IsServerMode is overwritten.
                bool.TryParse(standaloneModeValue, out var standalone);
                jObject[isServerMode] = !standalone;
            }
            else
            {
                jObject[isServerMode] = false;
            }

            standaloneModeProperty?.Remove();

            return jObject;
        }

        public override int Revision { get; } = 2;
    }
}
