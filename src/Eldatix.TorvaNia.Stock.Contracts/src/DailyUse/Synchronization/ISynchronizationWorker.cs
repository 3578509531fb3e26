/*
 * A worker that runs device synchronization on demand, can cancel the run, and creates results.
 */
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization
{
	public interface ISynchronizationWorker
	{
		SynchronizationResult RunImmediatelly(string deviceId, DateTimeOffset? lastSynchonization);
		void CancelRun();
		SynchronizationResult CreateSynchronizationResult();
		/// <summary>
		/// This is nullable, so callers must handle null as well as true and false.
		/// </summary>
		bool? InitialSynchronizationCompleted { get; }
	}
}
