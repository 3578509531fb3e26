/*
 * Maps the nested dimensions of a layout position as integer child elements named after the
 * properties in lower case, such as <axisx> and <corrx>. The values are the X and Y axis values
 * and their corrections, width, height, depth and velocity.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class LayoutPositionDimensions : ElementBase<TbDataRoot, ElementBase>
    {
        private int _AxisX;
        public int AxisX
        {
            get { return _AxisX; }
            set
            {
                _AxisX = value;
                SetChanged();
            }
        }

        private int _CorrX;
        /// <summary>
        /// The XML name comes from the property, so this reads and writes &lt;corrx&gt;; renaming
        /// the property changes the element name.
        /// </summary>
        public int Corrx
        {
            get { return _CorrX; }
            set
            {
                _CorrX = value;
                SetChanged();
            }
        }
        private int _AxisY;
        public int AxisY
        {
            get { return _AxisY; }
            set
            {
                _AxisY = value;
                SetChanged();
            }
        }
        private int _CorrY;
        public int CorrY
        {
            get { return _CorrY; }
            set
            {
                _CorrY = value;
                SetChanged();
            }
        }
        private int _Width;
        public int Width
        {
            get { return _Width; }
            set
            {
                _Width = value;
                SetChanged();
            }
        }
        private int _Height;
        public int Height
        {
            get { return _Height; }
            set
            {
                _Height = value;
                SetChanged();
            }
        }
        /// <summary>
        /// Unlike Dimensions.Depth, this is not nullable: it is always written, and a blank value
        /// leaves the previous number.
        /// </summary>
        private int _Depth;
        public int Depth
        {
            get { return _Depth; }
            set
            {
                _Depth = value;
                SetChanged();
            }
        }
        private int _Velocity;
        public int Velocity
        {
            get { return _Velocity; }
            set
            {
                _Velocity = value;
                SetChanged();
            }
        }

        /// <summary>
        /// Matches the "dimensions" key of LayoutPosition.Dimensions, which the lowercased type
        /// name would not.
        /// </summary>
        protected override string GetElementName()
        {
            return "dimensions";
        }

        private static PropertiesDictionary _properties;
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
