using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Notifications.DailyUse.State
{
    /// <summary>
    /// The connections of a hub's users, by connection id, so a notification can wait until someone listens.
    /// </summary>
    public interface IHubState
    {
        void AddOrUpdate(string connectionId, int customerId, string userName, string hubName);

        bool TryRemove(string connectionId, int customerId, string userName, string hubName);

        /// <summary>
        /// Completes when the hub has a connection, or when the token is cancelled.
        /// </summary>
        Task WaitForConnectionAsync(string method, string hubName, CancellationToken cancellationToken);

        /// <summary>
        /// Completes when the hub has a connection of the customer, or when the token is cancelled.
        /// </summary>
        Task WaitForConnectionAsync(int customerId, string method, string hubName, CancellationToken cancellationToken);
    }
}
