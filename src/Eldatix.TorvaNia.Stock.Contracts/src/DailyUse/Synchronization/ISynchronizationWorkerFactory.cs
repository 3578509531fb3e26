/*
 * Hands out synchronization workers per customer and device. TryGet can report that no worker
 * exists instead of returning one.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization
{
	public interface ISynchronizationWorkerFactory
	{
		ISynchronizationWorker Get(int customerId, string deviceId);

		bool TryGet(int customerId, string deviceId, out ISynchronizationWorker worker);
	}
}
