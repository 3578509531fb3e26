/*
 * Declares a source for the current UTC time.
 */
using System;

namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IDateTimeService
    {
        DateTimeOffset GetUtcNow();
    }
}
