/*
 * Base for migrations that rewrite only the Data array of a state file envelope, plus the
 * attribute that ties a migration class to the element type whose repository runs it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Deployment.Metadata.Repositories
{
    public abstract class JsonMigration : IJsonMigration
    {
        public JContainer Migrate(JContainer jContainer)
        {
            // Needs an object whose Data is an array. A bare-array file must first be wrapped by a
            // lower-revision migration, which runs earlier because migrations are applied in
            // ascending Revision.
            if (jContainer[JsonRepositoryData.KeyData] is JArray jArray)
            {
                jContainer[JsonRepositoryData.KeyData] = MigrateData(jArray);

                return jContainer;
            }

            throw new JsonSerializationException("Unexpected .state file format!");
        }

        protected abstract JArray MigrateData(JArray jArray);

        public abstract int Revision { get; }
    }

    /// <summary>
    /// JsonRepository never selects a migration class without this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class JsonMigrationAttribute : Attribute
    {
        public JsonMigrationAttribute(Type repositoryElementType)
        {
            RepositoryElementType = repositoryElementType;
        }

        public Type RepositoryElementType { get; private set; }
    }
}
