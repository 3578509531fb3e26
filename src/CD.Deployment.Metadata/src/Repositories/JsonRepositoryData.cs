/*
 * Defines the state file envelope: Revision and Data hold the migration level and the entities,
 * while Key and Value name the fields of legacy key/value entries.
 */
using System.Collections.Generic;

namespace Eldatix.CD.Deployment.Metadata.Repositories
{
    public class JsonRepositoryData
    {
        public const string KeyRevision = "Revision";
        public const string KeyData = "Data";

        public const string Key = "Key";
        public const string Value = "Value";
    }

    public class JsonRepositoryData<T> : JsonRepositoryData
    {
        public JsonRepositoryData()
        {
            Data = new List<T>();
        }

        public int? Revision { get; set; }

        public List<T> Data { get; set; }
    }
}
