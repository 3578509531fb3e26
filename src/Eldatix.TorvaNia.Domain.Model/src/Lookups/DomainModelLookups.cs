namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
	/// <summary>
	/// Classification of an item; Undefined (0) stands for "not set".
	/// </summary>
	public enum ItemClassification
	{
		Undefined,
		A,
		B,
		C,
		ERPItem,
		Large,
	}

	/// <summary>
	/// Kind of service an item is sent for.
	/// </summary>
	public enum ServiceType
	{
		Service,
		Calibration,
		Indexing,
		Measure,
		Regrind,
		Recondition,
		Periodic,
	}
}
