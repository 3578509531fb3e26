/*
 * An optional amount paired with optional TimeUnits.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model
{
    public class TimePeriod
    {
        public int? Value { get; set; }
        public TimeUnits? Units { get; set; }
    }
}
