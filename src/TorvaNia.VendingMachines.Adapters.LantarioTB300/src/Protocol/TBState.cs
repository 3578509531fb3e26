/*
 * One TB entry of a state response, the item type of StateResponseContent. It has an integer Id
 * attribute; State, Counter, Error and CmdErr integers; and child elements for the serial number
 * (serial_no), Module, Reader, States, Position, Readers and Dispes. Each child setter is private
 * and goes through InitializeElementItem, while scalar setters call SetChanged. Through
 * IControlEvent it exposes the serial number, as ReaderResponseContent also does.
 */
using System.Xml.Serialization;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class TBState : ElementBase<TbDataRoot, StateResponseContent>, IControlEvent
    {
        #region fields

        int _Id;
        Serial_No _SerialNo;
        Module _Module;
        int _State;
        int _Counter;
        /// <summary>
        /// A single Reader child, kept apart from the Readers list below. Both are created in
        /// Initialize.
        /// </summary>
        Reader _Reader;
        int _Error;
        int _CmdErr;
        States _States;
        Position _Position;
        Readers _Readers;
        Dispes _Dispes;

        /// <summary>
        /// Static, so one properties dictionary is shared by every TBState instance.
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
        /// Uses serial_no here, unlike serial_number in TBLayout.
        /// </summary>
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

        public int Counter
        {
            get
            {
                return _Counter;
            }
            set
            {
                _Counter = value;
                SetChanged();
            }
        }

        public Reader Reader
        {
            get
            {
                return _Reader;
            }
            private set
            {
                _Reader = value;
                InitializeElementItem(_Reader);
            }
        }

        public int Error
        {
            get
            {
                return _Error;
            }
            set
            {
                _Error = value;
                SetChanged();
            }
        }

        public int CmdErr
        {
            get
            {
                return _CmdErr;
            }
            set
            {
                _CmdErr = value;
                SetChanged();
            }
        }

        public States States
        {
            get
            {
                return _States;
            }
            private set
            {
                _States = value;
                InitializeElementItem(_States);
            }
        }

        public Position Position
        {
            get
            {
                return _Position;
            }
            private set
            {
                _Position = value;
                InitializeElementItem(_Position);
            }
        }

        public Readers Readers
        {
            get
            {
                return _Readers;
            }
            private set
            {
                _Readers = value;
                InitializeElementItem(_Readers);
            }
        }

        public Dispes Dispes
        {
            get
            {
                return _Dispes;
            }
            private set
            {
                _Dispes = value;
                InitializeElementItem(_Dispes);
            }
        }

        /// <summary>
        /// TB, the same name StateResponseContent passes to its base for its items.
        /// </summary>
        protected override string GetElementName()
        {
            return "TB";
        }

        /// <summary>
        /// Creates all seven child elements. SerialNo keeps its default serial_no name.
        /// </summary>
        protected override void Initialize()
        {
            SerialNo = new Serial_No();
            Module = new Module();
            Reader = new Reader();
            States = new States();
            Position = new Position();
            Readers = new Readers();
            Dispes = new Dispes();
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
        /// Explicit IControlEvent member returning SerialNo.Value. It is null when no serial number
        /// was set, and throws NullReferenceException only if SerialNo itself was never created.
        /// </summary>
        long? IControlEvent.SerialNo => SerialNo.Value;

        #endregion
    }
}
