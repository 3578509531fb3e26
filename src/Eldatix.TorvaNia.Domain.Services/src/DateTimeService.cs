/*
 * Returns the current UTC time as a DateTimeOffset behind IDateTimeService.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    using System;

    public class DateTimeService : IDateTimeService
    {
        public DateTimeOffset GetUtcNow()
        {
            return DateTimeOffset.UtcNow;
        }
    }
}
