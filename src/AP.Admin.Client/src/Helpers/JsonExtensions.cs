/*
 * Writes a JObject to a file as JSON text, deleting any existing file at that path first.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Eldatix.CD.Admin.Client.Helpers
{
    static class JsonExtensions
    {
        public static void Save(this JObject jObject, string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            string content = JsonConvert.SerializeObject(jObject);
            File.WriteAllText(path, content);
        }
    }
}
