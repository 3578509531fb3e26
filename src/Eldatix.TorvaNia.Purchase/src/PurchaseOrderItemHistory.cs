namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// History entry bound to its PurchaseOrderItem through OrderItem.
	/// </summary>
	public class PurchaseOrderItemHistory : OrderItemHistoryBase
	{
		/// <summary>
		/// Reference to OrderItem
		/// </summary>
		public virtual PurchaseOrderItem OrderItem { get; set; }
	}
}
