namespace Eldatix.CD.Discovery.Contracts
{
	/// <summary>
	/// A service as the discovery service stores it: its id within a partition.
	/// </summary>
	public class ServiceInfo
	{
		public string ServiceId { get; set; }

		public string PartitionId { get; set; }
	}
}
