/*
 * Maps a box given by bottom, left, width and height, plus an optional depth, to an element named
 * "dimensions" after its lowercased type name. Each property becomes a child element named after
 * the property in lower case.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class Dimensions : ElementBase<TbDataRoot, ElementBase>
    {
        private int _Bottom;
        public int Bottom
        {
            get { return _Bottom; }
            set
            {
                _Bottom = value;
                SetChanged();
            }
        }

        private int _Left;
        public int Left
        {
            get { return _Left; }
            set
            {
                _Left = value;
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
        /// Nullable, so an absent or blank &lt;depth&gt; leaves it null, and a null value writes no
        /// &lt;depth&gt; element at all.
        /// </summary>
        private int? _Depth;
        public int? Depth
        {
            get { return _Depth; }
            set
            {
                _Depth = value;
                SetChanged();
            }
        }

        /// <summary>
        /// Cache of the mapped properties, shared by all instances of this class and built on first
        /// use.
        /// </summary>
        private static PropertiesDictionary _properties;
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
