namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Translation row bound to a PurchaseOrderItem through OrderItem.
	/// </summary>
	public class OrderItemTranslation : OrderItemTranslationBase
	{
		/// <summary>
		/// The Order item to which this translation entry relates
		/// </summary>
		public virtual PurchaseOrderItem OrderItem { get; set; }
	}
}
