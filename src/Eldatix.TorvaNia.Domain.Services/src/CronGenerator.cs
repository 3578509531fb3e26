/*
 * Builds seconds-first cron strings (seconds, minutes, hours, day of month, month, day of week)
 * for one-off, interval, daily, weekly, monthly and yearly schedules. Interval builders take a
 * start offset and reduce its seconds, minutes or hours modulo the step, so the schedule keeps
 * that phase. The fixed-time builders share ParseCronTimeSpan for their first three fields. In
 * every result exactly one of the two day fields is ?, and day-of-week and month numbers are
 * written as three-letter names. Negative intervals, day-of-week numbers outside 0-7 and months
 * outside 1-12 throw ArgumentOutOfRangeException.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class CronGenerator
    {
        public const string Never = "0 0 0 31 2 ?"; // This will never happen as Feb 31st does not exists - could be 29/30 but not 31
        
        /// <summary>
        /// Uses the offset's own clock components, not converted to UTC, and writes the month as a
        /// name (month 3 becomes MAR). There is no year field, so the expression matches that day
        /// and time in every year.
        /// </summary>
        public static string ExactCronExpression(DateTimeOffset exactDateTime)
        {
            return $"{exactDateTime.Second} {exactDateTime.Minute} {exactDateTime.Hour} {exactDateTime.Day} {ParseMonthOfTheYear(exactDateTime.Month)} ?";
        }
        
        /// <summary>
        /// Runs the process every time interval, each amount of time at time 00.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        public static string EveryTimeCronExpression(TimeSpan time)
        {
            return EveryTimeCronExpression(time, TimeSpan.Zero);
        }
        
        /// <summary>
        /// Runs the process every time interval, starting from given time.
        /// </summary>
        /// <param name="timeInterval">The time interval.</param>
        /// <param name="fromTime">From time.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">Every time cron expression generation is supported up to 24 hours only and whole seconds or minutes or hours.</exception>
        public static string EveryTimeCronExpression(TimeSpan timeInterval, TimeSpan fromTime)
        {
            // Picks the first unit that holds the whole interval as a whole number. An interval of
            // 60 seconds fails here because its Seconds component is 0, then passes the minute
            // test as 1 minute. An interval of 90 seconds fails all three tests and throws. A zero
            // interval takes the seconds branch.
            if (timeInterval.TotalSeconds <= 60 && timeInterval.TotalSeconds == timeInterval.Seconds)
            {
                return SecondsCronExpression(timeInterval.Seconds, fromTime);
            }

            if (timeInterval.TotalMinutes <= 60 && timeInterval.TotalMinutes == timeInterval.Minutes)
            {
                return MinutesCronExpression(timeInterval.Minutes, fromTime);
            }

            if (timeInterval.TotalHours <= 24 && timeInterval.TotalHours == timeInterval.Hours)
            {
                return HourlyCronExpression(timeInterval.Hours, fromTime);
            }

            throw new ArgumentOutOfRangeException($"Every time cron expression generation is supported up to 24 hours only and whole seconds or minutes or hours.");
        }

        /// <summary>
        /// Generates the cron expression as a string from seconds.
        /// </summary>
        /// <param name="seconds">The seconds.</param>
        /// <returns></returns>
        public static string SecondsCronExpression(int seconds)
        {
            return SecondsCronExpression(seconds, TimeSpan.Zero);
        }

        /// <summary>
        /// Generates the cron expression as a string from seconds from a given time.
        /// </summary>
        /// <param name="seconds">The seconds.</param>
        /// <param name="fromSecondsTime">From seconds time.</param>
        public static string SecondsCronExpression(int seconds, TimeSpan fromSecondsTime)
        {
            if (seconds < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(seconds));
            }

            if (seconds == 0)
            {
                return $"{fromSecondsTime.Seconds}/{seconds} * * ? * *"; // Hack to have a 1 seconds interval
            }
            else
            {
                // The start is the offset's seconds modulo the step, so the steps line up with the
                // offset. For 15 seconds from 00:00:40, 40 % 15 = 10, giving "10/15 * * ? * *".
                return $"{(fromSecondsTime.Seconds % seconds)}/{seconds} * * ? * *";
            }
        }
       
        /// <summary>
        /// Generates the cron expression as a string from minutes.
        /// </summary>
        /// <param name="minutes">The minutes.</param>
        /// <returns></returns>
        public static string MinutesCronExpression(int minutes)
        {
            return MinutesCronExpression(minutes, TimeSpan.Zero);
        }

        /// <summary>
        /// Generates the cron expression as a string from minutes from a given time.
        /// </summary>
        /// <param name="minutes">The minutes.</param>
        /// <param name="fromMinutesTime">From minutes time.</param>
        public static string MinutesCronExpression(int minutes, TimeSpan fromMinutesTime)
        {
            if (minutes < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(minutes));
            }
            
            if (minutes == 0)
            {
                return $"{fromMinutesTime.Seconds} {fromMinutesTime.Minutes}/{minutes} * ? * *"; // Hack to have a 1 minute interval
            }
            else
            {
                // Keeps the offset's seconds fixed and starts the minute step at the offset's
                // minute modulo the step. For 20 minutes from 00:50:30 this gives "30 10/20 * ? *
                // *".
                return $"{fromMinutesTime.Seconds} {fromMinutesTime.Minutes % minutes}/{minutes} * ? * *";
            }
        }
        
        /// <summary>
        /// Generates the cron expression as a string from hours.
        /// </summary>
        /// <param name="hours">The hours.</param>
        /// <returns></returns>
        public static string HourlyCronExpression(int hours)
        {
            return HourlyCronExpression(hours, TimeSpan.Zero);
        }

        /// <summary>
        /// Generates the cron expression as a string from hours from a given time.
        /// </summary>
        /// <param name="hours">The hours.</param>
        /// <param name="fromHoursTime">From hours time.</param>
        public static string HourlyCronExpression(int hours, TimeSpan fromHoursTime)
        {
            if (hours < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(hours));
            }

            if (hours == 0)
            {
                return $"{fromHoursTime.Seconds} {fromHoursTime.Minutes} {fromHoursTime.Hours} ? * *"; // Hack to have a 1 hour interval
            }
            else
            {
                // For 5 hours from 13:15:00 the start is 13 % 5 = 3, giving "0 15 3/5 ? * *",
                // which fires at hours 3, 8, 13, 18 and 23.
                return $"{fromHoursTime.Seconds} {fromHoursTime.Minutes} {fromHoursTime.Hours % hours}/{hours} ? * *";
            }
        }
      
        /// <summary>
        /// Dailies the cron expression.
        /// </summary>
        /// <param name="runTime">The run time.</param>
        /// <returns></returns>
        public static string DailyCronExpression(TimeSpan runTime)
        { // Sec Min Hour DoTheM Month DoTheW Year
            // Day of month is ?, while month and day of week are *. For example, 08:15:00 gives "0
            // 15 8 ? * *".
            return $"{ParseCronTimeSpan(runTime)} ? * *";
        }
        
        public static string WeeklyCronExpression(TimeSpan runTime, IReadOnlyCollection<DayOfWeek> daysToRun)
        {
            // DayOfWeek numbers Sunday as 0, so the cast values go straight into ParseDayOfWeek.
            // Monday and Friday at 06:30 give "0 30 6 ? * MON,FRI".
            return WeeklyCronExpression(runTime, daysToRun.Cast<int>().ToList());
        }
        
        public static string WeeklyCronExpression(TimeSpan runTime, IReadOnlyCollection<int> daysToRun)
        {
            return CreateMultiDayValue(runTime, daysToRun);
        }
         
        public static string MonthlyCronExpression(TimeSpan runTime, int dayofTheMonthToRunOn) // 1-31
        {
            // The day number is written as given, with day of week ?. For example, day 15 at 02:00
            // gives "0 0 2 15 * ?".
            return $"{ParseCronTimeSpan(runTime)} {dayofTheMonthToRunOn} * ?";
        }

        public static string YearlyCronExpression(TimeSpan runTime, int dayofTheMonthToRunOn, int monthofTheYearToRunOn) // January 1-31, Feb 1-29/30
        {
            // The month is written as a number here, while ExactCronExpression writes it as a
            // name.
            return $"{ParseCronTimeSpan(runTime)} {dayofTheMonthToRunOn} {monthofTheYearToRunOn} ?";
        }
      
        private static string CreateMultiDayValue(TimeSpan runTime, IReadOnlyCollection<int> days)
        { // Sec Min Hour DoTheM Month DoTheW Year
            return ParseCronTimeSpan(runTime) + " ? * " + ParseMultiDaysList(days);                   
        }

        private static string ParseCronTimeSpan(TimeSpan timeSpan)
        {
            // Only the Seconds, Minutes and Hours components are used, so any whole days are
            // dropped. For example, 1.02:00:00 gives "0 0 2".
            return $"{timeSpan.Seconds} {timeSpan.Minutes} {timeSpan.Hours}";
        }

        private static string ParseMultiDaysList(IReadOnlyCollection<int> daysToRun)
        {
            // Joins the day names with commas in input order; an empty collection gives an empty
            // day-of-week field.
            string days = string.Empty;
            foreach (var d in daysToRun)
            {
                days += ParseDayOfWeek(d);
                if (d != daysToRun.Last())
                    days += ",";
            }

            return days;
        }

        private static string ParseDayOfWeek(int dayOfTheWeek)
        {
            switch (dayOfTheWeek)
            {
                // Both 0 and 7 map to SUN, so Sunday-first and Sunday-last numberings both work.
                case 0:
                case 7:
                    return "SUN";
                case 1:
                    return "MON";
                case 2:
                    return "TUE";
                case 3:
                    return "WED";
                case 4:
                    return "THU";
                case 5:
                    return "FRI";
                case 6:
                    return "SAT";
                default:
                    throw new ArgumentOutOfRangeException(nameof(dayOfTheWeek));
            }
        }

        private static string ParseMonthOfTheYear(int monthOfTheYear)
        {
            switch (monthOfTheYear)
            {
                case 1:
                    return "JAN";
                case 2:
                    return "FEB";
                case 3:
                    return "MAR";
                case 4:
                    return "APR";
                case 5:
                    return "MAY";
                case 6:
                    return "JUN";
                case 7:
                    return "JUL";
                case 8:
                    return "AUG";
                case 9:
                    return "SEP";
                case 10:
                    return "OCT";
                case 11:
                    return "NOV";
                case 12:
                    return "DEC";
                default:
                    throw new ArgumentOutOfRangeException(nameof(monthOfTheYear));
            }
        }
    }
}
