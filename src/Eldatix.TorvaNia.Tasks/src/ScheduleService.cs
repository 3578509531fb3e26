using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Cronos;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Tasks.Services.Extensions;

namespace Eldatix.TorvaNia.Tasks
{
    public class ScheduleService : IScheduleService
    {
        readonly IScheduleRepository _repository;

        public ScheduleService(IScheduleRepository repository)
        {
            _repository = repository;
        }

        public IReadOnlyList<Schedule> GetAsStarted(DateTimeOffset toUtc, int batchSize)
        {
            return _repository.GetAsStarted(toUtc, batchSize);
        }

        public IQueryable<Schedule> Get()
        {
            return _repository.Get();
        }

        public Schedule Get(int id)
        {
            return _repository.Get().Where(x => x.Id == id).SingleOrDefault();
        }

        public void AddOrUpdate(Schedule schedule)
        {
            // Every save through this overload clears Started, so a saved schedule is never left
            // marked as in progress.
            schedule.Started = null;

            if (_repository.Get().Any(x => x.Id == schedule.Id))
            {
                _repository.Update(schedule);
            }
            else
            {
                _repository.Add(schedule);
            }
        }

        public void AddOrUpdate(string taskName, int customerId, string parameter, string cronExpression, DateTimeOffset? startDate, DateTimeOffset? endDate, DateTimeOffset? nextRun = null)
        {
            // Schedules are keyed by task name, customer and parameter. SingleOrDefault throws if
            // more than one row matches.
            var schedule = _repository.Get().Where(x => x.TaskName == taskName && x.CustomerId == customerId && x.Parameter == parameter).SingleOrDefault();

            AddOrUpdate(schedule, taskName, customerId, parameter, cronExpression, startDate, endDate, nextRun);
        }

        void AddOrUpdate(Schedule entity, string taskName, int customerId, string parameter, string cronExpression, DateTimeOffset? startDate, DateTimeOffset? endDate, DateTimeOffset? nextRun = null)
        {
            if (entity == null)
            {
                var schedule = new Schedule
                {
                    TaskName = taskName,
                    CustomerId = customerId,
                    Parameter = parameter,
                    CronExpression = cronExpression,
                    NextRun = nextRun,
                    StartDate = startDate,
                    EndDate = endDate
                };

                _repository.Add(schedule);
            }
            else
            {
                // The repository is written only when one of these four fields differs. The
                // nextRun argument is not compared, so re-registering an unchanged schedule keeps
                // its stored NextRun and Started.
                bool updated = false;
                if (entity.Parameter != parameter)
                {
                    entity.Parameter = parameter;
                    updated = true;
                }

                if (entity.CronExpression != cronExpression)
                {
                    entity.CronExpression = cronExpression;
                    updated = true;
                }

                if (entity.StartDate != startDate)
                {
                    entity.StartDate = startDate;
                    updated = true;
                }

                if (entity.EndDate != endDate)
                {
                    entity.EndDate = endDate;
                    updated = true;
                }

                if (updated)
                {
                    // Set db NextRun info to null so the schedule will be executed
                    entity.NextRun = nextRun;
                    // Set db Started by null so it won't be marked as "In Progress"
                    entity.Started = null;
                    _repository.Update(entity);
                }
            }
        }

        public void Delete(Schedule schedule)
        {
            if (schedule != null)
            {
                _repository.Delete(schedule);
            }
        }

        public void Delete(string taskName, int customerId)
        {
            // Parameter is not part of this filter, so SingleOrDefault throws when a customer has
            // the task under more than one parameter.
            var schedule = _repository.Get().Where(x => x.TaskName == taskName && x.CustomerId == customerId).SingleOrDefault();

            if (schedule != null)
            {
                _repository.Delete(schedule);
            }
        }

        public void Delete(string taskName, int customerId, string parameter)
        {
            var schedule = _repository.Get().Where(x => x.TaskName == taskName && x.CustomerId == customerId && x.Parameter == parameter).SingleOrDefault();

            if (schedule != null)
            {
                _repository.Delete(schedule);
            }
        }

        public void Update(SettingGroup group, SettingValue[] valuesToBeUpdated)
        {
            // Only the two time-zone settings trigger recalculation. Other setting changes leave
            // schedules untouched.
            if (valuesToBeUpdated.Any(x => x.Id == "TimeZoneInfo" || x.Id == "TimeZoneDaylightAdjust"))
            {
                // Get all schedules that have NextRun already set to real value
                var customerId = Thread.CurrentPrincipal.GetCustomerId();
                // Schedules parked at MaxValue are skipped: those past their end date, or with no
                // usable expression. They stay parked after a time-zone change.
                var schedules = _repository.Get().Where(x => x.CustomerId == customerId && x.NextRun != DateTimeOffset.MaxValue).ToList();

                // Update next run based on the new timezone
                var tzi = group.SettingValues.GetCurrentTimeZone();
                var now = DateTimeOffset.UtcNow;
                schedules.ForEach(x =>
                {
                    if (x.StartDate != null)
                    {
                        // Start and end dates are moved into the new zone first, because
                        // RecalculateNextRun compares them against the next occurrence.
                        x.StartDate = x.StartDate.Value.AdaptToTimeZone(tzi);
                    }
                    if (x.EndDate != null)
                    {
                        x.EndDate = x.EndDate.Value.AdaptToTimeZone(tzi);
                    }
                    // Clearing NextRun makes RecalculateNextRun always report a change, so the new
                    // value is written even when it equals the old one.
                    x.NextRun = null;
                    RecalculateNextRun(x, now, tzi);
                });

                _repository.UpdateMany(schedules);
            }
        }

        public void UpdateMany(IEnumerable<Schedule> schedules)
        {
            _repository.UpdateMany(schedules);
        }

        /// <summary>
        /// The unique-key violation is swallowed only in this overload. The longer Schedule
        /// overload lets it propagate to the caller.
        /// </summary>
        public IScheduleService Schedule(RunnableTasks task, int customerId, string cronExpression)
        {
            try
            {
                Schedule(task, customerId, string.Empty, cronExpression, null, null, null);
            }
            catch (Exception e) when (e.IsUniqueKeyConstraintsValidationException())
            {
                // This is likely to happen when multiple instances of Eldatix.TorvaNia.Worker services are online.
                // When changes are attempted under some weird conditions, then different workers may process the change at the same time which results in this error.
                // This is to some level safe to ignore as the other worker may have done the change.
                e.ResolveConstraintsValidationExceptionAsDetached();
            }
            return this;
        }

        public IScheduleService Schedule(RunnableTasks task, int customerId, string parameter, string cronExpression, DateTimeOffset? startDate = null, DateTimeOffset? endDate = null, DateTimeOffset? nextRun = null)
        {
            // The enum member name is the stored TaskName, so renaming a member leaves existing
            // schedules under the old name.
            AddOrUpdate(task.ToString(), customerId, parameter, cronExpression, startDate, endDate, nextRun);
            return this;
        }

        public void RemoveSchedule(RunnableTasks task, int customerId)
        {
            Delete(task.ToString(), customerId);
        }

        public void RemoveSchedule(RunnableTasks task, int customerId, string parameter)
        {
            Delete(task.ToString(), customerId, parameter);
        }

        public void Recalculate(Schedule schedule, DateTimeOffset from, TimeZoneInfo timeZone)
        {
            // Saves only when NextRun changed. Saving through AddOrUpdate also clears Started.
            if (RecalculateNextRun(schedule, from, timeZone))
            {
                AddOrUpdate(schedule);
            }
        }

        /// <summary>
        ///     Recalculates schedule's NextRun, updated model in memory and returns if NextRun was changed
        /// </summary>
        /// <param name="schedule">Schedule to recalculate</param>
        /// <param name="from">At what time</param>
        /// <param name="timeZone">What timezone to use</param>
        /// <returns>True - schedule next run property was updated/changed, False - not updated/not changed</returns>
        bool RecalculateNextRun(Schedule schedule, DateTimeOffset from, TimeZoneInfo timeZone)
        {
            DateTimeOffset? nextRun = null;
            var cronExpression = schedule.CronExpression;
            // "0 0 0 31 2 ?" names 31 February, which never occurs. It is handled like an empty
            // expression, and NextRun ends up as MaxValue.
            if (!string.IsNullOrEmpty(cronExpression) && !string.Equals(cronExpression, "0 0 0 31 2 ?"))
            {
                // If schedule's start date is configured and is later than the time "from" specified, then use start date (inclusive) as the initial point to recalculate next run
                var cronWithSeconds = CronExpression.Parse(cronExpression, CronFormat.IncludeSeconds);
                if (schedule.StartDate != null && schedule.StartDate.Value > from)
                {
                    // Inclusive: a start date that itself matches is a run time. For example,
                    // start 08:00 with "0 0 8 * * *" gives 08:00 that day.
                    nextRun = cronWithSeconds.GetNextOccurrence(schedule.StartDate.Value, timeZone, true);
                }
                else
                {
                    // Exclusive of from: an occurrence exactly at from is skipped, so a run at
                    // 08:00 recalculated at 08:00 moves to the next day.
                    nextRun = cronWithSeconds.GetNextOccurrence(from, timeZone);
                }
                // If end date is configured and the next run time is later than it, then configure the next run time to MaxValue so it won't be execute anymore
                if (schedule.EndDate != null && nextRun > schedule.EndDate)
                {
                    nextRun = DateTimeOffset.MaxValue;
                }
            }
            // Update schedule's next run if next run was changed or not set yet and return true, otherweise return false to indicate the schedule's next run property was not changed
            if (schedule.NextRun != nextRun || schedule.NextRun == null)
            {
                // No occurrence becomes MaxValue, which keeps the schedule from ever being due. It
                // also drops the schedule from time-zone recalculation.
                schedule.NextRun = nextRun ?? DateTimeOffset.MaxValue;
                return true;
            }

            return false;
        }
    }
}
