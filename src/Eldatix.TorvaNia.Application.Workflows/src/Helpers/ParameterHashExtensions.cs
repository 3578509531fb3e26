using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Eldatix.TorvaNia.Application.Workflows.Helpers
{
    public static class ParameterHashExtensions
    {
        /// <summary>
        /// A JSON parameter with the values of the named fields (at any depth) replaced by their SHA-256
        /// hash, so a logged parameter shows whether a secret changed without showing it. Text that is
        /// no JSON object is returned unchanged.
        /// </summary>
        public static string HashFields(this string parameter, params string[] fieldNames)
        {
            JToken root;
            try
            {
                root = JToken.Parse(parameter);
            }
            catch (JsonException)
            {
                return parameter;
            }

            foreach (var property in ((root as JContainer)?.Descendants().OfType<JProperty>() ?? Enumerable.Empty<JProperty>()).Where(p => fieldNames.Contains(p.Name)).ToArray())
            {
                if (property.Value.Type != JTokenType.Null)
                {
                    property.Value = Hash(property.Value.ToString(Formatting.None));
                }
            }

            return root.ToString(Formatting.None);
        }

        private static string Hash(string value)
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(value))).Replace("-", string.Empty);
            }
        }
    }
}
