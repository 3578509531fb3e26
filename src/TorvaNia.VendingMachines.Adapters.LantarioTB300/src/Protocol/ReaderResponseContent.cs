/*
 * Content of a root message whose type text is reader, chosen by TbDataRoot.DeserializeProperty.
 * It holds a Reader child, a Type string and the serial number under the serial_no element. It
 * also implements IControlEvent by exposing that serial number.
 */
using System.Xml.Serialization;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class ReaderResponseContent : Content, IControlEvent
    {
        #region fields

        Reader _Reader;
        string _Type;
        Serial_No _SerialNo;

        private static PropertiesDictionary _properties;

        #endregion

        #region properties

        public Reader Reader
        {
            get
            {
                return _Reader;
            }
            // Child setters are private and hand the new child to InitializeElementItem instead of
            // calling SetChanged. Only Initialize assigns them.
            private set
            {
                _Reader = value;
                InitializeElementItem(_Reader);
            }
        }

        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
                SetChanged();
            }
        }

        [XmlElement(ElementName = "serial_no")]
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

        /// <summary>
        /// Creates the Reader and SerialNo children, with SerialNo under its default serial_no
        /// name. Until this runs, both getters return null.
        /// </summary>
        protected override void Initialize()
        {
            Reader = new Reader();
            SerialNo = new Serial_No();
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

        /// <summary>
        /// Explicit IControlEvent member that returns SerialNo.Value, which stays null until a
        /// value is set.
        /// </summary>
        System.Nullable<long> IControlEvent.SerialNo => SerialNo.Value;

        #endregion
    }
}
