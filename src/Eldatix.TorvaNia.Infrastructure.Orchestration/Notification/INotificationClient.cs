using System;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.Orchestration.Notification
{
    public interface INotificationClient : IDisposable
    {
        /// <summary>
        /// Every subscribed handler sees every message. A message that no handler completes is
        /// delivered again once its lock runs out.
        /// </summary>
        void Subscribe(Func<INotificationMessage, CancellationToken, Task> handler);
    }
}
