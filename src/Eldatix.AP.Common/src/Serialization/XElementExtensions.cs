/*
 * Converts objects to and from XElement and deep-copies them, all by round-tripping through a
 * DataContractSerializer built for type T.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Eldatix.AP.Common.Serialization
{
    public static class XElementExtensions
    {
        public static XElement ToXElement<T>(this T obj)
        {
            var serializer = new DataContractSerializer(typeof(T));
            var sb = new StringBuilder();
            var writer = XmlWriter.Create(sb);
            serializer.WriteObject(writer, obj);
            // Flush pushes the written XML into sb before it's parsed; without it the string could
            // be incomplete.
            writer.Flush();
            return XElement.Parse(sb.ToString());
        }

        public static T FromXElement<T>(this XElement xElement)
        {
            var serializer = new DataContractSerializer(typeof(T));

            return (T) serializer.ReadObject(xElement.CreateReader());
        }

        public static T DeepClone<T>(this T item)
        {
            T result;
            var serializer = new DataContractSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                // The clone holds only what the data contract serializes. Members outside the
                // contract come back with default values. The stream is rewound before reading
                // back.
                serializer.WriteObject(ms, item);
                ms.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                result = (T) serializer.ReadObject(ms);
            }

            return result;
        }
    }
}
