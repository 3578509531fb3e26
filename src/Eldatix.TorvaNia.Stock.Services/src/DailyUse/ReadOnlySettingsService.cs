/*
 * Exposes the settings view read-only and derives a local date-time by passing a caller-supplied
 * UTC instant and the stored time-zone settings to a DateTimeOffset extension.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class ReadOnlySettingsService : IReadOnlySettingsService
    {
        private readonly ISettingsViewRepository _repository;

        public ReadOnlySettingsService(ISettingsViewRepository repository)
        {
            _repository = repository;
        }

        public IQueryable<SettingsView> Get()
        {
            return _repository.Get();
        }

        public DateTimeOffset GetCurrentDateTime(DateTimeOffset utcNow)
        {
            // Only the three time-zone columns are read; Single throws unless the view holds
            // exactly one row, so empty or duplicated settings fail here.
            var settings = Get()
                .Select(x => new
                             {
                                 x.TimeZoneInfo, x.TimeZone, x.TimeZoneDaylightAdjust
                             })
                .Single();

            // TimeZoneInfo wins when non-null; otherwise TimeZone is passed instead.
            return utcNow.GetCurrentDateTime(settings.TimeZoneInfo ?? settings.TimeZone,
                                             settings.TimeZoneDaylightAdjust);
        }
    }
}
