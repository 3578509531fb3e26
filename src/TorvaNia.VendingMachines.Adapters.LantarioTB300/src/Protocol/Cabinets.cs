/*
 * Models the cabinets element of a TBLayout as a list of Shelf items that also carries its own
 * Sign (an XML attribute), Device, SizeOf and a nested Dimensions child. Scalar setters mark the
 * element changed, and the Dimensions child is only created in Initialize because its setter is
 * private.
 */
namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    using System.Xml.Serialization;

    internal class Cabinets : ElementList<Shelf, TbDataRoot, TBLayout>
    {
        /// <summary>
        /// Computed once as "cabinets" and passed to the base list constructor by the parameterless
        /// constructor.
        /// </summary>
        private static readonly string _elementName = "Cabinets".ToLowerInvariant();

        /// <summary>
        /// Static, so all Cabinets instances share one dictionary through the Properties override.
        /// </summary>
        private static ElementBase.PropertiesDictionary _properties;

        private string _Sign;
        private int _Device;
        private int _SizeOf;
        private Dimensions _Dimensions;

        public Cabinets() : base(_elementName)
        {
        }

        [XmlAttribute]
        public string Sign
        {
            get => _Sign;
            set
            {
                _Sign = value;
                SetChanged();
            }
        }

        public int Device
        {
            get => _Device;
            set
            {
                _Device = value;
                SetChanged();
            }
        }

        public int SizeOf
        {
            get => _SizeOf;
            set
            {
                _SizeOf = value;
                SetChanged();
            }
        }

        public Dimensions Dimensions
        {
            get => _Dimensions;
            private set
            {
                _Dimensions = value;
                InitializeElementItem(_Dimensions);
            }
        }

        protected override ElementBase.PropertiesDictionary Properties
        {
            get => _properties;
            set => _properties = value;
        }

        protected override void Initialize()
        {
            Dimensions = new Dimensions();
        }
    }
}
