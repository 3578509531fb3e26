/*
 * Revision 3 drops the Password property from the settings object, and leaves the object unchanged
 * when no such property exists.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories.Migrations.InstallerSettings
{
    [JsonMigration(typeof(Entities.InstallerSettings))]
    class _003_RemovePasswordField : JsonMigrationSingle
    {
        protected override JObject MigrateData(JObject jObject)
        {
            const string password = "Password";
            jObject.Property(password)?.Remove();

            return jObject;
        }

        public override int Revision { get; } = 3;
    }
}
