/*
 * Revision 2 gives every resource object IsManaged true and ConnectionString null when those
 * properties are missing, leaving existing values and non-object elements alone.
 */
using System.Linq;
using Eldatix.CD.Deployment.Contract.Module;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories.Migrations.Resource
{
    [JsonMigration(typeof(Contract.Module.Resource))]
    class _002_AddIsManagedAndConnectionString : JsonMigration
    {
        protected override JArray MigrateData(JArray jArray)
        {
            foreach (var jObject in jArray.OfType<JObject>())
            {
                AddPropertyIfNotExists(jObject, nameof(Contract.Module.Resource.IsManaged), true);
                AddPropertyIfNotExists(jObject, nameof(Contract.Module.Resource.ConnectionString), null);
            }

            return jArray;
        }

        private void AddPropertyIfNotExists(JObject jObject, string propertyName, object propertyValue)
        {
            if (jObject.Property(propertyName) == null)
            {
                // Null is written as an explicit JSON null, so the property is present in the
                // object afterwards.
                jObject[propertyName] = propertyValue == null ? null : JToken.FromObject(propertyValue);
            }
        }

        public override int Revision { get; } = 2;
    }
}
