/*
 * Maps a <module> element whose text is an optional long. Having no attributes, it is omitted when
 * Value is null, and an empty <module/> leaves Value unchanged.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class Module : ElementBase<TbDataRoot, ElementBase>
    {
        private long? _Value;
        [XmlText]
        public long? Value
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
