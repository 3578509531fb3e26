/*
 * Content of the outgoing state request built by TbDataRoot.State. It holds a single Get child
 * element created in Initialize.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class StateContent : Content
    {
        #region fields

        Get _Get;

        private static PropertiesDictionary _properties;

        #endregion

        #region properties

        public Get Get
        {
            get
            {
                return _Get;
            }
            // Private, so only Initialize replaces Get, passing it through InitializeElementItem.
            private set
            {
                _Get = value;
                InitializeElementItem(_Get);
            }
        }

        protected override void Initialize()
        {
            Get = new Get();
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
