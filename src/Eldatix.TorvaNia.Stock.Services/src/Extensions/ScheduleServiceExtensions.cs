using System;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Stock.Services
{
    public static class ScheduleServiceExtensions
    {
        /// <summary>
        /// Schedules the task to run once at runAt: a cron expression for that second in the
        /// customer's time zone, which the schedule reads in, with start and end both at runAt so
        /// that it never comes round again. Scheduling it anew for the same parameter moves it.
        /// </summary>
        public static void ScheduleOneTimeTask(this IScheduleService scheduleService, RunnableTasks task, int customerId,
            string parameter, DateTimeOffset runAt, IGeneralSettingsService generalSettingsService)
        {
            var timeZone = generalSettingsService.CurrentTimeZone();
            var local = TimeZoneInfo.ConvertTime(runAt, DateTimeOffsetExtensions.GetTimeZoneInfo(timeZone?.Id, timeZone?.SupportDaylightSaving));
            var cronExpression = $"{local.Second} {local.Minute} {local.Hour} {local.Day} {local.Month} ?";

            scheduleService.Schedule(task, customerId, parameter, cronExpression, runAt, runAt, runAt);
        }
    }
}
