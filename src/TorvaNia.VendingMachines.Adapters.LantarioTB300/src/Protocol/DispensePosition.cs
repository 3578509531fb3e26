/*
 * Maps a <position> element with an integer state attribute and string text, under a dispense
 * response. Because an attribute is mapped, the element is always written.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class DispensePosition : ElementBase<TbDataRoot, DispenseResponseContent>
    {
        private int _State;
        [XmlAttribute]
        public int State
        {
            get { return _State; }
            set
            {
                _State = value;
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

        /// <summary>
        /// The name is fixed because the lowercased type name would not match the "position" key of
        /// the parent's Position property.
        /// </summary>
        protected override string GetElementName()
        {
            return "position";
        }

        private static PropertiesDictionary _properties;
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
