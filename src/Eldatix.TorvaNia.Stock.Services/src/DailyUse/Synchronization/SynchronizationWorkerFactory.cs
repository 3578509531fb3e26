/*
 * Hands out one synchronization worker per customer id and device id pair, resolving it from the
 * Autofac scope on first request and reusing it afterwards. TryGet only looks up an existing
 * worker and never creates one. Disposing the factory disposes the scope.
 */
using Autofac;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using System;
using System.Collections.Concurrent;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Synchronization
{
    public class SynchronizationWorkerFactory : ISynchronizationWorkerFactory, IDisposable
    {
        private readonly ConcurrentDictionary<(int, string), ISynchronizationWorker> _synchronizationWorkers;
        private readonly ILifetimeScope _scope;

        public SynchronizationWorkerFactory(ILifetimeScope scope)
        {
            _synchronizationWorkers = new ConcurrentDictionary<(int, string), ISynchronizationWorker>();
            _scope = scope;
        }

        public void Dispose()
        {
            _scope.Dispose();
        }

        public ISynchronizationWorker Get(int customerId, string deviceId)
        {
            // Under concurrent calls for the same pair, the resolve can run more than once, but
            // only one worker is stored and returned.
            return _synchronizationWorkers.GetOrAdd((customerId, deviceId), key => _scope.Resolve<ISynchronizationWorker>());
        }

        public bool TryGet(int customerId, string deviceId, out ISynchronizationWorker worker)
        {
            return _synchronizationWorkers.TryGetValue((customerId, deviceId), out worker);
        }
    }
}
