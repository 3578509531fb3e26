using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Notifications.DailyUse.State
{
    /// <summary>
    /// Hub state of this process's connections.
    /// </summary>
    public sealed class InMemoryHubState : IHubState
    {
        private readonly ConcurrentDictionary<string, (int CustomerId, string UserName, string HubName)> _connections =
            new ConcurrentDictionary<string, (int, string, string)>();
        private TaskCompletionSource<bool> _added = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public void AddOrUpdate(string connectionId, int customerId, string userName, string hubName)
        {
            _connections[connectionId] = (customerId, userName, hubName);
            Interlocked.Exchange(ref _added, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously)).TrySetResult(true);
        }

        public bool TryRemove(string connectionId, int customerId, string userName, string hubName)
            => _connections.TryRemove(connectionId, out _);

        public Task WaitForConnectionAsync(string method, string hubName, CancellationToken cancellationToken)
            => WaitAsync(c => c.HubName == hubName, () => NotificationEventSource.Log.WaitingForAnyConnectionToSignalRHub(method, hubName),
                () => NotificationEventSource.Log.WaitingForAnyConnectionToSignalRHubCancelled(method, hubName), cancellationToken);

        public Task WaitForConnectionAsync(int customerId, string method, string hubName, CancellationToken cancellationToken)
            => WaitAsync(c => c.HubName == hubName && c.CustomerId == customerId,
                () => NotificationEventSource.Log.WaitingForCustomerConnectionToSignalRHub(customerId, method, hubName),
                () => NotificationEventSource.Log.WaitingForCustomerConnectionToSignalRHubCancelled(customerId, method, hubName), cancellationToken);

        private async Task WaitAsync(Func<(int CustomerId, string UserName, string HubName), bool> match, Action waiting, Action cancelled, CancellationToken cancellationToken)
        {
            var logged = false;
            while (true)
            {
                var added = _added.Task;
                if (_connections.Values.Any(match))
                {
                    return;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    cancelled();
                    return;
                }

                if (!logged)
                {
                    waiting();
                    logged = true;
                }

                await Task.WhenAny(added, Task.Delay(Timeout.Infinite, cancellationToken)).ConfigureAwait(false);
            }
        }
    }
}
