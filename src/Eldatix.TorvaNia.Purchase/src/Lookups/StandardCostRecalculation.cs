namespace Eldatix.TorvaNia.Purchase.Lookups
{
	/// <summary>
	/// How often the standard cost is recalculated.
	/// </summary>
	public enum StandardCostRecalculationRepeatType
	{
		Never,
		Daily,
		Weekly,
		Monthly,
		Yearly,
	}

	/// <summary>
	/// What the standard cost is recalculated from.
	/// </summary>
	public enum StandardCostRecalculationBy
	{
		AverageAcqusitionCost,
		PurchaseCost,
	}
}
