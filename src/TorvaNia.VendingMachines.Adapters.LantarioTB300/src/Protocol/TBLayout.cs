/*
 * One TB entry of a layout response, with LayoutResponseContent as its parent type. It carries an
 * Id attribute, a serial number under serial_number, a Module child, State, Width and Height
 * integers, and a Cabinets child. Its element name is TB, the same as TBState, so the content
 * class the root picks from its Type text decides which of the two a TB element becomes.
 * Initialize builds the three child elements, giving Serial_No the serial_number name instead of
 * the default serial_no.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class TBLayout : ElementBase<TbDataRoot, LayoutResponseContent>
    {
        #region fields

        int _Id;
        Serial_No _SerialNo;
        Module _Module;
        int _State;
        int _Width;
        int _Height;
        Cabinets _Cabinets;

        /// <summary>
        /// Static, so one properties dictionary is shared by every TBLayout instance.
        /// </summary>
        private static PropertiesDictionary _properties;

        #endregion

        #region properties

        /// <summary>
        /// Written as an attribute of the TB element.
        /// </summary>
        [XmlAttribute]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
                SetChanged();
            }
        }

        /// <summary>
        /// The layout entry names this element serial_number, while TBState and
        /// ReaderResponseContent use serial_no. The XmlElement attribute and the constructor
        /// argument in Initialize must both keep that name.
        /// </summary>
        [XmlElement(ElementName = "serial_number")]
        public Serial_No SerialNo
        {
            get
            {
                return _SerialNo;
            }
            private set
            {
                _SerialNo = value;
                InitializeElementItem(_SerialNo);
            }
        }

        public Module Module
        {
            get
            {
                return _Module;
            }
            private set
            {
                _Module = value;
                InitializeElementItem(_Module);
            }
        }

        public int State
        {
            get
            {
                return _State;
            }
            set
            {
                _State = value;
                SetChanged();
            }
        }

        public int Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
                SetChanged();
            }
        }

        public int Height
        {
            get
            {
                return _Height;
            }
            set
            {
                _Height = value;
                SetChanged();
            }
        }

        public Cabinets Cabinets
        {
            get
            {
                return _Cabinets;
            }
            private set
            {
                _Cabinets = value;
                InitializeElementItem(_Cabinets);
            }
        }

        /// <summary>
        /// TB, the same tag StateResponseContent and TBState use.
        /// </summary>
        protected override string GetElementName()
        {
            return "TB";
        }
        /// <summary>
        /// Creates the SerialNo, Module and Cabinets children, so their getters are not null once
        /// this has run.
        /// </summary>
        protected override void Initialize()
        {
            SerialNo = new Serial_No("serial_number");
            Module = new Module();
            Cabinets = new Cabinets();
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
