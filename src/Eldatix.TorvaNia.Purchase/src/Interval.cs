namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Repeat interval of a scheduled script.
	/// </summary>
	public class Interval
	{
	}
}
