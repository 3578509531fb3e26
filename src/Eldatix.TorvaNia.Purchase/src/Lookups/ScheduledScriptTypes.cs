namespace Eldatix.TorvaNia.Purchase.Lookups
{
	/// <summary>
	/// Kind of a scheduled order script.
	/// </summary>
	public enum ScheduledScriptTypes
	{
		PurchaseOrder,
		Service,
		Calibration,
	}
}
