namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Points at the order line by both keys but holds no navigation property; subclasses add it.
	/// </summary>
	public abstract class OrderItemTranslationBase : PurchaseItemTranslationBase
	{
		/// <summary>
		/// Internal Id of the order item to which the translation is relevant to
		/// Not an actual reference
		/// </summary>
		public int OrderItemInternalId { get; set; }

		/// <summary>
		/// Id of the order item to which the translation is referring to
		/// Not an actual reference
		/// </summary>
		public string OrderItemId { get; set; }
	}
}
