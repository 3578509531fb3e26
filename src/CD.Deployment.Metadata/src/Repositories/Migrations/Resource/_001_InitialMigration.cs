/*
 * Revision 1 for Resource wraps a legacy bare array of resources as {"Data": [...]} and passes an
 * object through unchanged, taking it to be that envelope already.
 */
using Eldatix.CD.Deployment.Contract.Module;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories.Migrations.Resource
{
    [JsonMigration(typeof(Contract.Module.Resource))]
    class _001_InitialMigration : IJsonMigration
    {
        public JContainer Migrate(JContainer jContainer)
        {
            if (jContainer is JObject jObject)
                return jObject;

            if (jContainer is JArray jArray)
                return new JObject { [JsonRepositoryData.KeyData] = jArray };

            throw new JsonSerializationException("Unexpected .state file format!");
        }

        public int Revision { get; } = 1;
    }
}
