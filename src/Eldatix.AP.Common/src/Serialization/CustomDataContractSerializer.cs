/*
 * Serializes objects to and from XML with DataContractSerializer, through either a stream or a
 * string. Stream serialization uses the static type TObject, while Serialize2String uses the
 * runtime type, so a derived object may serialize differently through the two.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Eldatix.AP.Common.Serialization
{
    public class CustomDataContractSerializer : IDataSerializer
    {
        public Stream Serialize<TObject>(TObject obj)
        {
            var serializer = new DataContractSerializer(typeof(TObject));

            var settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "\t"
            };
            MemoryStream result = new MemoryStream();

            // Disposing the writer flushes the XML into result. The stream stays open because the
            // settings leave CloseOutput false, and it is then rewound so the caller reads from
            // the start. The caller owns and must dispose the returned stream.
            using (var writer = XmlWriter.Create(result, settings))
            {
                serializer.WriteObject(writer, obj);
            }

            result.Seek(0, SeekOrigin.Begin);

            return result;
        }

        public TObject Deserialize<TObject>(Stream source)
        {
            var serializer = new DataContractSerializer(typeof(TObject));

            // Reads from the stream's current position, so the caller must position it first.
            return (TObject) serializer.ReadObject(source);
        }

        public string Serialize2String(object value)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter)
                {
                    Formatting = Formatting.Indented
                };

                using (xmlTextWriter)
                {
                    DataContractSerializer serializer =
                        new DataContractSerializer(value.GetType());
                    serializer.WriteObject(xmlTextWriter, value);
                    var result = stringWriter.GetStringBuilder().ToString();

                    return result;
                }
            }
        }

        public T Deserialize<T>(string data)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(data)))
            {
                DataContractSerializer formatter = new DataContractSerializer(typeof(T));
                return (T) formatter.ReadObject(reader);
            }
        }
    }
}
