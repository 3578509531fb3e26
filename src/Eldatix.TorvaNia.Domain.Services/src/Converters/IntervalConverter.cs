/*
 * Turns a count of repeats per minute, hour or day into a cron expression via CronGenerator. For
 * hours and days the gap between runs is the unit divided by the count, rounded and kept at no
 * less than 10 minutes or 1 hour. A gap equal to the whole unit falls back to an hourly or daily
 * expression.
 */
using System;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Services.Converters
{
    public sealed class IntervalConverter
    {
        private const int MinMinutesInterval = 10;
        private const int MinHoursInterval = 1;

        private readonly IntervalTimeUnits _units;
        private readonly int _numberOfRepeats;

        public IntervalConverter(IntervalTimeUnits units, int numberOfRepeat)
        {
            _units = units;
            _numberOfRepeats = numberOfRepeat;
        }

        public string ToCronExpression()
        {
            switch ((int) _units)
            {
                // The repeat count is not read for minutes; the result is always every
                // MinMinutesInterval (10) minutes.
                case (int) IntervalTimeUnits.Minutes:
                {
                    return CronGenerator.MinutesCronExpression(MinMinutesInterval);
                }

                case (int) IntervalTimeUnits.Hours:
                {
                    // 4 repeats give 15 minutes and 10 repeats give 6, which is raised to 10. One
                    // repeat gives 60, which becomes the hourly expression below.
                    var minMinutesForInterval = Math.Max(MinMinutesInterval, (int) Math.Round((60/(double) _numberOfRepeats)));
                    if (minMinutesForInterval == 60)
                        return CronGenerator.HourlyCronExpression(1);

                    return CronGenerator.MinutesCronExpression(minMinutesForInterval);
                }

                case (int) IntervalTimeUnits.Days:
                {
                    // 3 repeats give every 8 hours. One repeat gives 24, which becomes a daily
                    // expression at midnight.
                    var minHoursForInterval = Math.Max(MinHoursInterval, (int) Math.Round((24/(double) _numberOfRepeats)));
                    if (minHoursForInterval == 24)
                        return CronGenerator.DailyCronExpression(TimeSpan.Zero);

                    return CronGenerator.HourlyCronExpression(minHoursForInterval);
                }
            }

            // Reached for any unit value outside the three handled cases.
            throw new ArgumentOutOfRangeException(nameof(_units));
        }
    }
}
