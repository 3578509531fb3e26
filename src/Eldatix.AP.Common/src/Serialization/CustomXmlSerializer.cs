/*
 * Serializes objects to and from XML with XmlSerializer, with stream, string and file variants.
 * All serializers come from one factory held by the instance. Overloads that take object use the
 * runtime type, while generic ones use the type argument; this matters when a derived object is
 * passed.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Eldatix.AP.Common.Serialization
{
    public class CustomXmlSerializer : IDataSerializer
    {
        private readonly XmlSerializerFactory _fact;

        public CustomXmlSerializer()
        {
            _fact = new XmlSerializerFactory();
        }

        public Stream Serialize<TObject>(TObject obj)
        {
            XmlSerializer serializer = _fact.CreateSerializer(typeof(TObject));

            MemoryStream result = new MemoryStream();

            serializer.Serialize(result, obj);

            // Rewound so the caller reads the XML from the start. The caller owns the returned
            // stream.
            result.Seek(0, SeekOrigin.Begin);

            return result;
        }

        public TObject Deserialize<TObject>(Stream source)
        {
            XmlSerializer serializer = _fact.CreateSerializer(typeof(TObject));

            TObject res = default(TObject);
            if (serializer != null)
            {
                // Reads from the stream's current position, so the caller must position it first.
                res = (TObject)serializer.Deserialize(source);
            }

            return res;
        }

        public string Serialize2String(object value)
        {
            using (StringWriter stringWriter = new StringWriter(new StringBuilder()))
            {
                XmlSerializer serializer = _fact.CreateSerializer(value.GetType());
                serializer.Serialize(stringWriter, value);
                string xmloutput = stringWriter.ToString();
                stringWriter.Close();

                return xmloutput;
            }
        }

        public string Serialize2String<T>(T value)
        {
            using (StringWriter stringWriter = new StringWriter(new StringBuilder()))
            {
                XmlSerializer serializer = _fact.CreateSerializer(typeof(T));
                serializer.Serialize(stringWriter, value);
                string xmloutput = stringWriter.ToString();
                stringWriter.Close();

                return xmloutput;
            }
        }

        public TObject Deserialize<TObject>(string data)
        {
            TObject value = default(TObject);

            XmlSerializer serializer = _fact.CreateSerializer(typeof(TObject));
            using (StringReader stringReader = new StringReader(data))
            {
                // Prohibiting DTD processing makes input that contains a DOCTYPE throw instead of
                // being parsed.
                using (XmlTextReader xmlreader = new XmlTextReader(stringReader) { DtdProcessing = DtdProcessing.Prohibit })
                {
                    value = (TObject)serializer.Deserialize(xmlreader);
                    xmlreader.Close();
                }

                stringReader.Close();
            }

            return value;
        }

        public string Serialize2File(object value, string filePath)
        {
            // StreamWriter creates the file, or overwrites it if it already exists.
            using (TextWriter textWriter = new StreamWriter(filePath))
            {
                XmlSerializer serializer = _fact.CreateSerializer(value.GetType());
                serializer.Serialize(textWriter, value);
                // The writer is closed before the read so its buffered text is on disk. The
                // returned string is the file as written, not a separate serialization.
                textWriter.Close();
                string xmloutput = File.ReadAllText(filePath);

                return xmloutput;
            }
        }
    }
}
