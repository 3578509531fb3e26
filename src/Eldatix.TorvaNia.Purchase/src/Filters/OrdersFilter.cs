/*
 * Holds optional order status and vendor lists used to filter orders.
 */
namespace Eldatix.TorvaNia.Purchase.Filters
{
	public sealed class OrdersFilter
	{
        public OrderStatus?[] Statuses { get; set; }

        public string[] Vendors { get; set; }
	}
}
