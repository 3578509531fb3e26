/*
 * A single reader entry, written as an XML element whose tag is kept in Name, with an optional
 * boolean key attribute and text content.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class Reader : ElementBase<TbDataRoot, ElementBase>
    {
        /// <summary>
        /// The default name comes from GetElementName. Readers.DeserializeElement replaces it with
        /// the tag actually read.
        /// </summary>
        public Reader()
        {
            Name = GetElementName();
        }

        /// <summary>
        /// Left out of XML serialization because it is the element's tag, not a child.
        /// Readers.Serialize writes it with WriteStartElement.
        /// </summary>
        [XmlIgnore]
        public string Name { get; set; }

        #region fields

        bool? _Key;
        string _Value;

        private static PropertiesDictionary _properties;

        #endregion

        #region properties

        [XmlAttribute]
        public bool? Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
                SetChanged();
            }
        }

        [XmlText]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
                SetChanged();
            }
        }

        protected override PropertiesDictionary Properties
        {
            get
            {
                return _properties;
            }

            set
            {
                _properties = value;
            }
        }

        #endregion
    }
}
