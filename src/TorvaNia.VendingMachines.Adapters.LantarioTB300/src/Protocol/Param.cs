/*
 * Maps a <param> element with a name attribute and string text, e.g. <param name="a">b</param>.
 * Because an attribute is mapped it is always written, and with both values null it becomes an
 * empty <param/>.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class Param : ElementBase<TbDataRoot, ElementBase>
    {
        private string _Name;
        [XmlAttribute]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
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
