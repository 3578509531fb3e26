/*
 * One item and quantity to pick from a location; TransactionPickList groups these under a
 * transaction.
 */
namespace Eldatix.TorvaNia.VendingMachines
{
    public class PickItem
    {
        public string LocationId { get; set; }
        public int Quantity { get; set; }
        public string ItemId { get; set; }
        public string ItemIdentification { get; set; }
        public string LocationRule { get; set; }
    }
}
