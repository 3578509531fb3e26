/*
 * Content of a root message whose type text is state, read as a list of TBState items. It passes
 * TB to its ContentList base, the same element name that TBState.GetElementName returns.
 */
namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class StateResponseContent : ContentList<TBState>
    {
        public StateResponseContent() : base("TB")
        {
        }

        #region properties

        private static PropertiesDictionary _properties;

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
