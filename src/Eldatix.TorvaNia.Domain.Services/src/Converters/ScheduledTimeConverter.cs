/*
 * Maps a repeat type to a cron expression via CronGenerator, using optional date, weekdays, day of
 * month and time of day. Set the properties the chosen repeat type needs before calling
 * ToCronExpression. Once reads OnceDateTime, Weekly reads WeeklyDays and Monthly reads DayInMonth.
 * The others read only TimeOfDay, or nothing for the 15 and 30 minute cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Services.Converters
{
    public sealed class ScheduledTimeConverter
    {
        private readonly SchedulerRepeatTypes _repeat;

        public ScheduledTimeConverter(SchedulerRepeatTypes repeat)
        {
            _repeat = repeat;
        }

        /// <summary>
        /// Required for Once; if it is null, ToCronExpression throws InvalidOperationException from
        /// Nullable.Value.
        /// </summary>
        public DateTimeOffset? OnceDateTime { get; set; }

        /// <summary>
        /// Read only for Weekly, where it must be non-null; each entry maps to one DayOfWeek, and
        /// duplicates are kept.
        /// </summary>
        public IReadOnlyCollection<Days> WeeklyDays { get; set; }

        /// <summary>
        /// Required for Monthly; if it is null, .Value throws InvalidOperationException.
        /// </summary>
        public int? DayInMonth { get; set; }

        /// <summary>
        /// When null, the hourly, 6-hour, 12-hour, daily, weekly and monthly cases all use midnight
        /// (TimeSpan.Zero).
        /// </summary>
        public TimeSpan? TimeOfDay { get; set; }

        public string ToCronExpression()
        {
            switch (_repeat)
            {
                case SchedulerRepeatTypes.Once:
                {
                    return CronGenerator.ExactCronExpression(OnceDateTime.Value);
                }

                // The 15 and 30 minute cases ignore TimeOfDay entirely.
                case SchedulerRepeatTypes.Every15Min:
                {
                    return CronGenerator.MinutesCronExpression(15);
                }

                case SchedulerRepeatTypes.Every30Min:
                {
                    return CronGenerator.MinutesCronExpression(30);
                }

                case SchedulerRepeatTypes.Hourly:
                {
                    return CronGenerator.HourlyCronExpression(1, TimeOfDay ?? TimeSpan.Zero);
                }

                case SchedulerRepeatTypes.Every12Hours:
                {
                    return CronGenerator.HourlyCronExpression(12, TimeOfDay ?? TimeSpan.Zero);
                }

                case SchedulerRepeatTypes.Every6Hours:
                {
                    return CronGenerator.HourlyCronExpression(6, TimeOfDay ?? TimeSpan.Zero);
                }

                case SchedulerRepeatTypes.Daily:
                {
                    return CronGenerator.DailyCronExpression(TimeOfDay ?? TimeSpan.Zero);
                }

                case SchedulerRepeatTypes.Weekly:
                {
                    return CronGenerator.WeeklyCronExpression(TimeOfDay ?? TimeSpan.Zero, GetDaysOfWeek());
                }

                case SchedulerRepeatTypes.Monthly:
                {
                    return CronGenerator.MonthlyCronExpression(TimeOfDay ?? TimeSpan.Zero, DayInMonth.Value);
                }

                default:
                // Any repeat value not listed above ends here, including integers cast to the
                // enum.
                throw new InvalidOperationException("Unsupported repeat type");
            }
        }

        /// <summary>
        /// ToArray forces the mapping right away. An undefined Days value therefore throws
        /// ArgumentOutOfRangeException before any cron text is built.
        /// </summary>
        private IReadOnlyCollection<DayOfWeek> GetDaysOfWeek()
        {
            return WeeklyDays.Select(day =>
            {
                switch (day)
                {
                    case Days.Monday:
                        return DayOfWeek.Monday;

                    case Days.Tuesday:
                        return DayOfWeek.Tuesday;

                    case Days.Wednesday:
                        return DayOfWeek.Wednesday;

                    case Days.Thursday:
                        return DayOfWeek.Thursday;

                    case Days.Friday:
                        return DayOfWeek.Friday;

                    case Days.Saturday:
                        return DayOfWeek.Saturday;

                    case Days.Sunday:
                        return DayOfWeek.Sunday;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(day));
                }
            }).ToArray();
        }
    }
}
