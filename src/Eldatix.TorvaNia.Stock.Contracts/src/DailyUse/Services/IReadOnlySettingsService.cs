/*
 * Read-only settings service that also turns a UTC instant supplied by the caller into the current
 * date and time.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IReadOnlySettingsService : IReadOnlyService<SettingsView>
    {
        DateTimeOffset GetCurrentDateTime(DateTimeOffset utcNow);
    }
}
