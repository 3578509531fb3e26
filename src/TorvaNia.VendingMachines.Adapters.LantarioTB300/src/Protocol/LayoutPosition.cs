/*
 * Maps one layout position under a shelf to a <position> element with an order attribute, name,
 * device, type, size, status, code and qty_max children, and a nested dimensions element.
 * Initialize creates the dimensions so reading fills them in place. Assigning Dimensions later
 * attaches the new object to this position's root.
 */
using System;
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class LayoutPosition : ElementBase<TbDataRoot, Shelf>
    {
        /// <summary>
        /// Kept as a string attribute; a null value writes no order attribute.
        /// </summary>
        private string _Order;
        [XmlAttribute]
        public string Order
        {
            get { return _Order; }
            set
            {
                _Order = value;
                SetChanged();
            }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                SetChanged();
            }
        }

        private int _Device;
        public int Device
        {
            get { return _Device; }
            set
            {
                _Device = value;
                SetChanged();
            }
        }

        private int _Type;
        public int Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
                SetChanged();
            }
        }

        private int _Size;
        public int Size
        {
            get { return _Size; }
            set
            {
                _Size = value;
                SetChanged();
            }
        }

        private int _Status;
        public int Status
        {
            get { return _Status; }
            set
            {
                _Status = value;
                SetChanged();
            }
        }

        private string _Code;
        public string Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                SetChanged();
            }
        }

        private int _QtyMax;
        [XmlElement(ElementName = "qty_max")]
        public int QtyMax
        {
            get { return _QtyMax; }
            set
            {
                _QtyMax = value;
                SetChanged();
            }
        }

        private LayoutPositionDimensions _Dimensions;
        public LayoutPositionDimensions Dimensions
        {
            get { return _Dimensions; }
            // Attaches the assigned object to this position's root and parent; its own values are
            // kept because its Initialize does nothing.
            set
            {
                _Dimensions = value;
                InitializeElementItem(_Dimensions);
            }
        }

        /// <summary>
        /// The name is fixed because the default would be the lowercased type name.
        /// </summary>
        protected override string GetElementName()
        {
            return "position";
        }

        /// <summary>
        /// Without this, the dimensions child would be skipped on read and omitted on write.
        /// </summary>
        protected override void Initialize()
        {
            Dimensions = new LayoutPositionDimensions();
        }

        private static PropertiesDictionary _properties;
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
