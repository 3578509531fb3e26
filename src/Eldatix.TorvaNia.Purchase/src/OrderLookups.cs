namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Status of an order.
	/// </summary>
	public enum OrderStatus
	{
		None,
		Suggested,
		New,
		Active,
		Closed,
	}

	/// <summary>
	/// Kind of an order.
	/// </summary>
	public enum OrderType
	{
		None,
		PurchaseOrder,
		ServiceOrder,
	}

	/// <summary>
	/// Kind of an order line history entry.
	/// </summary>
	public enum OrderItemHistoryType
	{
	}

	/// <summary>
	/// Who changed the expected date of an order line.
	/// </summary>
	public enum ExpectedDateChangeReason
	{
		ByUser,
		ByERPApi,
		ByLeadTime,
		ByVendor,
	}

	/// <summary>
	/// Who updated an order line.
	/// </summary>
	public enum OrderItemUpdateReason
	{
		ByErp,
		ByLeadTime,
		ByB2BVendor,
	}

	/// <summary>
	/// How the lines of a script run: on demand or scheduled.
	/// </summary>
	public enum ScriptRunTypes
	{
		ScheduledTime,
		Interval,
	}
}
