/*
 * Revision 1 for InstallerSettings turns the legacy file, a bare array of Key/Value pairs, into
 * the envelope holding one settings object.
 */
using System.Linq;
using Eldatix.CD.Deployment.Contract.Module;
using Eldatix.CD.Deployment.Metadata.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories.Migrations.InstallerSettings
{
    [JsonMigration(typeof(Entities.InstallerSettings))]
    class _001_InitialMigration : IJsonMigration
    {
        public JContainer Migrate(JContainer jContainer)
        {
            // An object is assumed to already be the envelope.
            if (jContainer is JObject jObject)
                return jObject;

            if (jContainer is JArray jArray)
            {
                var jOldObject = new JObject();

                foreach (var item in jArray.OfType<JObject>())
                {
                    // Example: [{"Key":"Language","Value":"en"}] becomes
                    // {"Data":[{"Language":"en"}]}. Values stay strings, entries with an empty key
                    // are dropped, and a repeated key keeps its last value.
                    var key = item.Value<string>(JsonRepositoryData.Key);
                    var value = item.Value<string>(JsonRepositoryData.Value);

                    if (!string.IsNullOrEmpty(key))
                        jOldObject[key] = value;
                }

                var jNewArray = new JArray { jOldObject };

                return new JObject { [JsonRepositoryData.KeyData] = jNewArray };
            }

            throw new JsonSerializationException("Unexpected .state file format!");
        }

        public int Revision { get; } = 1;
    }
}
