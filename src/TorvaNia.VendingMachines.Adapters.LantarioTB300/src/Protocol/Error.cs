/*
 * Maps an <error> element, named after its type, with an integer id attribute and string text,
 * e.g. <error id="5">text</error>. Because the id attribute is always mapped, an Error is written
 * even when its text is null.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class Error : ElementBase
    {
        private int _Id;
        [XmlAttribute]
        public int Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                SetChanged();
            }
        }

        private string _Value;
        [XmlText]
        public string Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                SetChanged();
            }
        }

        private static PropertiesDictionary _properties;
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
