/*
 * Maps one dispense entry under a TB state: a dispense id, two long time values, step, request,
 * done and result integers, an optional position number and a module sub-element. Snake-case
 * element names come from XmlElement attributes; the rest come from lowercased property names.
 * Initialize creates the module so it can be read in place.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class Dispes : ElementBase<TbDataRoot, TBState>
    {
        /// <summary>
        /// Plain ints keep their value when the element is blank and are always written, 0
        /// included.
        /// </summary>
        private int _DispenseId;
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

        private Module _Module;
        public Module Module
        {
            get { return _Module; }
            // The setter is private; the module is created only in Initialize, which attaches it
            // to this entry's root.
            private set
            {
                _Module = value;
                InitializeElementItem(_Module);
            }
        }

        /// <summary>
        /// Nullable, so a missing or blank &lt;position&gt; leaves it null, and null writes no
        /// element where a plain int would be written as 0.
        /// </summary>
        private int? _Position;
        public int? Position
        {
            get { return _Position; }
            set
            {
                _Position = value;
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

        protected override void Initialize()
        {
            Module = new Module();
        }

        private static PropertiesDictionary _properties;
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
