using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Tasks.Contracts
{
    /// <summary>
    /// Cron schedules of tasks (implemented by ScheduleService).
    /// </summary>
    public interface IScheduleService
    {
        /// <summary>
        /// Same signature as IScheduleRepository.GetAsStarted. The result is a read-only list.
        /// </summary>
        IReadOnlyList<Schedule> GetAsStarted(DateTimeOffset toUtc, int batchSize);

        IQueryable<Schedule> Get();

        Schedule Get(int id);

        void AddOrUpdate(Schedule schedule);

        /// <summary>
        /// startDate and endDate must be given but may be null. nextRun may be omitted.
        /// </summary>
        void AddOrUpdate(string taskName, int customerId, string parameter, string cronExpression, DateTimeOffset? startDate, DateTimeOffset? endDate, DateTimeOffset? nextRun = null);

        void Delete(Schedule schedule);

        void Delete(string taskName, int customerId);

        /// <summary>
        /// Unlike the overload above, this one also takes the schedule parameter.
        /// </summary>
        void Delete(string taskName, int customerId, string parameter);

        void Update(SettingGroup group, SettingValue[] valuesToBeUpdated);

        void UpdateMany(IEnumerable<Schedule> schedules);

        /// <summary>
        /// Returns the service itself, so several Schedule calls can be chained.
        /// </summary>
        IScheduleService Schedule(RunnableTasks task, int customerId, string cronExpression);

        /// <summary>
        /// startDate, endDate and nextRun are optional and default to null.
        /// </summary>
        IScheduleService Schedule(RunnableTasks task, int customerId, string parameter, string cronExpression, DateTimeOffset? startDate = null, DateTimeOffset? endDate = null, DateTimeOffset? nextRun = null);

        void RemoveSchedule(RunnableTasks task, int customerId);

        void RemoveSchedule(RunnableTasks task, int customerId, string parameter);

        void Recalculate(Schedule schedule, DateTimeOffset from, TimeZoneInfo timeZone);
    }
}
