/*
 * Represents an empty <get> element under a state content. Writing always emits the bare start and
 * end tags, and reading skips the element and anything inside it without setting properties.
 */
using System.Linq;
using System.Xml;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class Get : ElementBase<TbDataRoot, StateContent>
    {
        protected override void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement(GetElementName());
            writer.WriteEndElement();
        }

        protected override void Deserialize(XmlReader reader)
        {
            reader.Skip();
        }

        private static PropertiesDictionary _properties;
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
