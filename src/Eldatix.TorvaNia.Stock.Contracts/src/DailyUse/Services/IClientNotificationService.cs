/*
 * A startable service that is also IDisposable, so whoever holds it must dispose it after Start.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IClientNotificationService : IDisposable
    {
        void Start();
    }
}
