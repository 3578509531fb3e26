/*
 * Narrows an array-level migration to the first element for single-instance stores; other elements
 * stay as they are, and an empty array or a non-object first element is returned unchanged.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories
{
    public abstract class JsonMigrationSingle : JsonMigration
    {
        protected sealed override JArray MigrateData(JArray jArray)
        {
            if (jArray.FirstOrDefault() is JObject jObject)
                jArray[0] = MigrateData(jObject);

            return jArray;
        }

        protected abstract JObject MigrateData(JObject jObject);
    }
}
