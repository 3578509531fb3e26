/*
 * Holds the content of a command message: a command name and id, one serial_no child, one module
 * child, and child lists of toolboxes, modules and params. Scalar setters mark the element
 * changed. Child setters are private and hand each new value to InitializeElementItem, so children
 * are only created in Initialize.
 */
namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    using System.Xml.Serialization;

    internal class CommandContent : Content
    {
        /// <summary>
        /// Static, so every CommandContent shares one dictionary, which the base class reaches
        /// through the Properties override.
        /// </summary>
        private static ElementBase.PropertiesDictionary _properties;

        private string _Command;
        private int _Id;
        private Serial_No _SerialNo;
        private Module _Module;
        private ElementList<Serial_No, TbDataRoot, CommandContent> _Toolboxes;
        private ElementList<Module, TbDataRoot, CommandContent> _Modules;
        private ElementList<Param, TbDataRoot, CommandContent> _Params;

        public string Command
        {
            get => _Command;
            set
            {
                _Command = value;
                SetChanged();
            }
        }

        public int Id
        {
            get => _Id;
            set
            {
                _Id = value;
                SetChanged();
            }
        }

        /// <summary>
        /// Serialized as "serial_no" rather than under the property name; the child lists get their
        /// lower-cased names from their constructors instead.
        /// </summary>
        [XmlElement(ElementName = "serial_no")]
        public Serial_No SerialNo
        {
            get => _SerialNo;
            private set
            {
                _SerialNo = value;
                InitializeElementItem(_SerialNo);
            }
        }

        public Module Module
        {
            get => _Module;
            private set
            {
                _Module = value;
                InitializeElementItem(_Module);
            }
        }

        public ElementList<Serial_No, TbDataRoot, CommandContent> Toolboxes
        {
            get => _Toolboxes;
            private set
            {
                _Toolboxes = value;
                InitializeElementItem(_Toolboxes);
            }
        }

        public ElementList<Module, TbDataRoot, CommandContent> Modules
        {
            get => _Modules;
            private set
            {
                _Modules = value;
                InitializeElementItem(_Modules);
            }
        }

        public ElementList<Param, TbDataRoot, CommandContent> Params
        {
            get => _Params;
            private set
            {
                _Params = value;
                InitializeElementItem(_Params);
            }
        }

        protected override ElementBase.PropertiesDictionary Properties
        {
            get => _properties;
            set => _properties = value;
        }

        /// <summary>
        /// Creates all five children, so none of SerialNo, Module, Toolboxes, Modules or Params is
        /// null after initialization.
        /// </summary>
        protected override void Initialize()
        {
            SerialNo = new Serial_No();
            Module = new Module();

            // The list names become "toolboxes", "modules" and "params". The Toolboxes list holds
            // Serial_No items, not a separate toolbox type.
            Toolboxes = new ElementList<Serial_No, TbDataRoot, CommandContent>("Toolboxes".ToLowerInvariant());
            Modules = new ElementList<Module, TbDataRoot, CommandContent>("Modules".ToLowerInvariant());
            Params = new ElementList<Param, TbDataRoot, CommandContent>("Params".ToLowerInvariant());
        }
    }
}
