/*
 * Holds a dispense response as a control event: a serial number and a position sub-element, plus
 * integer id, step, request, done and result fields and two long time values. Reading fills the
 * sub-elements in place, so they must exist beforehand. Initialize creates them when the content
 * is attached. The serial number is also exposed through IControlEvent.
 */
using TorvaNia.VendingMachines.Adapters.LantarioTB300.ControlSocket;
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class DispenseResponseContent : Content, IControlEvent
    {
        private Serial_No _SerialNo;
        [XmlElement(ElementName = "serial_no")]
        public Serial_No SerialNo
        {
            get { return _SerialNo; }
            // The setter is private, so the sub-element is replaced only from Initialize. Each new
            // instance is attached to this content's root before use.
            private set
            {
                _SerialNo = value;
                InitializeElementItem(_SerialNo);
            }
        }

        private DispensePosition _Position;
        public DispensePosition Position
        {
            get { return _Position; }
            private set
            {
                _Position = value;
                InitializeElementItem(_Position);
            }
        }

        private int _DispenseId;
        /// <summary>
        /// Named dispense_id in XML. For example, &lt;dispense_id&gt;17&lt;/dispense_id&gt; sets 17
        /// through Convert.ChangeType with the invariant culture, while a blank value keeps the
        /// current number.
        /// </summary>
        [XmlElement(ElementName = "dispense_id")]
        public int DispenseId
        {
            get { return _DispenseId; }
            set
            {
                _DispenseId = value;
                SetChanged();
            }
        }

        private int _Step;
        public int Step
        {
            get { return _Step; }
            set
            {
                _Step = value;
                SetChanged();
            }
        }

        private int _Request;
        public int Request
        {
            get { return _Request; }
            set
            {
                _Request = value;
                SetChanged();
            }
        }

        private int _Done;
        public int Done
        {
            get { return _Done; }
            set
            {
                _Done = value;
                SetChanged();
            }
        }

        private int _Result;
        public int Result
        {
            get { return _Result; }
            set
            {
                _Result = value;
                SetChanged();
            }
        }

        private long _TimeFrom;
        [XmlElement(ElementName = "time_from")]
        public long TimeFrom
        {
            get { return _TimeFrom; }
            set
            {
                _TimeFrom = value;
                SetChanged();
            }
        }

        private long _TimeTo;
        [XmlElement(ElementName = "time_to")]
        public long TimeTo
        {
            get { return _TimeTo; }
            set
            {
                _TimeTo = value;
                SetChanged();
            }
        }

        /// <summary>
        /// Runs after this content's root and parent are set, so both sub-elements join the same
        /// tree. Without them, the serial_no and position children would be skipped on read and
        /// omitted on write.
        /// </summary>
        protected override void Initialize()
        {
            SerialNo = new Serial_No();
            Position = new DispensePosition();
        }

        private static PropertiesDictionary _properties;
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        /// <summary>
        /// Reads through the Serial_No sub-element, so it depends on Initialize having run.
        /// </summary>
        long? IControlEvent.SerialNo => SerialNo.Value;
    }
}
