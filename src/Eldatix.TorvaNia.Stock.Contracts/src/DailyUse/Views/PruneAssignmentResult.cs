/*
 * Result that carries only a device assignment identifier.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class PruneAssignmentResult
	{
		public string DeviceAssignmentId { get; set; }
	}
}
