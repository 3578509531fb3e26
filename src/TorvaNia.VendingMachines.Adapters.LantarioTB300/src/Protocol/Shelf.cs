/*
 * A shelf element built on ElementList over LayoutPosition items, with the names shelf and
 * position passed to its base. It adds an Order attribute, Name and Code strings, and a Dimensions
 * child created in Initialize. Scalar setters call SetChanged, while the Dimensions setter goes
 * through InitializeElementItem.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class Shelf : ElementList<LayoutPosition, TbDataRoot, Cabinets>
    {
        #region fields

        int _Order;
        string _Name;
        string _Code;
        Dimensions _Dimensions;

        /// <summary>
        /// Evaluates to shelf. It is static because a constructor initializer such as
        /// base(_elementName, ...) cannot use instance members.
        /// </summary>
        static private readonly string _elementName = "Shelf".ToLowerInvariant();
        /// <summary>
        /// Static, so one properties dictionary is shared by every Shelf instance.
        /// </summary>
        private static PropertiesDictionary _properties;

        #endregion

        #region creation

        public Shelf() : base(_elementName, "position")
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// Written as an XML attribute of the shelf element, not as a child element.
        /// </summary>
        [XmlAttribute]
        public int Order
        {
            get
            {
                return _Order;
            }
            set
            {
                _Order = value;
                SetChanged();
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                SetChanged();
            }
        }

        public string Code
        {
            get
            {
                return _Code;
            }
            set
            {
                _Code = value;
                SetChanged();
            }
        }

        public Dimensions Dimensions
        {
            get
            {
                return _Dimensions;
            }
            // Private: Dimensions is created once in Initialize. Callers change its contents, not
            // the reference.
            private set
            {
                _Dimensions = value;
                InitializeElementItem(_Dimensions);
            }
        }

        protected override void Initialize()
        {
            Dimensions = new Dimensions();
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
