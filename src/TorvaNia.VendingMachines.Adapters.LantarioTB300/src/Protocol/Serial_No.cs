/*
 * Element that carries a nullable long serial number as its XML text, named serial_no by default.
 * The internal constructor lets a parent choose another element name, as TBLayout does with
 * serial_number.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class Serial_No : ElementBase<TbDataRoot, ElementBase>
    {
        public Serial_No() : base("serial_no")
        {
        }

        internal Serial_No(string elementName) : base(elementName)
        {
        }

        #region fields

        long? _Value;

        /// <summary>
        /// Static, shared by all Serial_No instances whatever element name they were built with.
        /// </summary>
        private static PropertiesDictionary _properties;

        #endregion

        #region property

        /// <summary>
        /// Stays null until a value is set.
        /// </summary>
        [XmlText]
        public long? Value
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
