/*
 * Layout response content whose list items are TBLayout elements read from children named TB,
 * matched ignoring case.
 */
namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class LayoutResponseContent : ContentList<TBLayout>
    {
        public LayoutResponseContent() : base("TB") { }

        private static PropertiesDictionary _properties;
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
