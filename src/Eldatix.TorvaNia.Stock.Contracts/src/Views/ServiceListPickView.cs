/*
 * Extends ItemActionListPickView with the service list reference, the quantities for and at
 * service, and the service vendor's id and name.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ServiceListPickView : ItemActionListPickView
    {
        public string ItemActionListReference { get; set; }
        public int QuantityForService { get; set; }
        public int QuantityAtService { get; set; }
        public string VendorId { get; set; }
        public string VendorName { get; set; }
    }
}
