using System;

namespace Eldatix.TorvaNia.Application.Workflows.Extensions
{
    public static class DateTimeOffsetExtensions
    {
        /// <summary>
        /// The moment as UTC ticks, as devices send their clock to the server.
        /// </summary>
        public static long ToTicks(this DateTimeOffset value) => value.UtcTicks;
    }
}
