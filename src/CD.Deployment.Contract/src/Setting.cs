/*
 * Key-value pair exchanged as application configuration and discovery registrations, with helpers
 * that read a list of them from XML in the DataContractSerializer format.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace Eldatix.CD.Deployment.Contract
{
    public class Setting
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public static List<Setting> FromEmbeddedResource(Assembly assembly, string resourceName)
        {
            // The using block disposes the resource stream once the list has been read.
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                return FromStream(stream);
            }
        }

        public static List<Setting> FromStream(Stream stream) => (List<Setting>) new DataContractSerializer(typeof(List<Setting>)).ReadObject(stream);
    }
}
