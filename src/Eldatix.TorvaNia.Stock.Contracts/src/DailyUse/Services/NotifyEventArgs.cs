/*
 * Event arguments that carry one notification message, set by the constructor and read-only to
 * handlers.
 */
using System;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public class NotifyEventArgs : EventArgs
    {
        public NotificationMessage Message { get; private set; }

		public NotifyEventArgs(NotificationMessage message)
        {
            Message = message;
        }
    }
}
