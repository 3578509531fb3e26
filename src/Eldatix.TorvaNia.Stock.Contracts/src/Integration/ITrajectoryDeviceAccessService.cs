/*
 * Synchronizes access for one storage device asynchronously.
 */
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Contracts.Integration
{
	public interface ITrajectoryDeviceAccessService
	{
		Task SynchronizeDeviceAccessAsync(string storageDeviceId);
	}
}
