/*
 * Round-trips objects through JSON text with DataContractJsonSerializer, using UTF-8 for the bytes
 * in both directions.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public static class SerializationExtensions
    {
        
        private static readonly Encoding Encoding = System.Text.Encoding.UTF8;
        /// <summary>
        /// The serializer is built for the compile-time type T, not for the runtime type of the
        /// object.
        /// </summary>
        public static string ToJsonString<T>(this T @object)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, @object);
                return Encoding.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// The cast assumes the JSON matches T; malformed input makes ReadObject throw.
        /// </summary>
        public static T FromJsonString<T>(this string json)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var stream = new MemoryStream(Encoding.GetBytes(json)))
            {
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
