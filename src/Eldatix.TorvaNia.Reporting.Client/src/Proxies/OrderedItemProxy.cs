namespace Eldatix.TorvaNia.Reporting.Client.Proxies
{
    /// <summary>
    /// A row of the orders report grouped by item: the item's external id with the summed total price and quantity.
    /// </summary>
    public class OrderedItemProxy
    {
        public string ItemExternalId { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal Quantity { get; set; }
    }
}
