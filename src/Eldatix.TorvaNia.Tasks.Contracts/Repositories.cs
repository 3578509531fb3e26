using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Tasks.Contracts
{
    /// <summary>
    /// T is constrained to TaskEntry, so implementations handle TaskEntry or its subtypes.
    /// </summary>
    public interface ITasksRepositoryBase<T> where T : TaskEntry
    {
        void Add(T entry);

        void Update(T entry);

        void Delete(T entry);

        IQueryable<T> Get();

        /// <summary>
        /// lowPriorityCustomers is a params array, so callers may leave it out.
        /// </summary>
        IEnumerable<T> GetAsReady(string[] names, int count, params int[] lowPriorityCustomers);
    }

    public interface ITasksRepository : ITasksRepositoryBase<TaskEntry>
    {
        void ClearEntriesForCustomer(int customerId, Dictionary<string, string[]> tasksToClear, bool completedOnly);
    }

    public interface ITaskResultsRepository
    {
        void Add(TaskResult entry);

        void Update(TaskResult entry);

        IQueryable<TaskResult> Get();
    }

    public interface IProgressRepository
    {
        IQueryable<Progress> Get();

        void Add(Progress entry);

        void Update(Progress entry);

        void Delete(Progress entry);
    }

    /// <summary>
    /// IScheduleService declares the same Get, GetAsStarted, UpdateMany and Delete signatures as
    /// this interface.
    /// </summary>
    public interface IScheduleRepository
    {
        IQueryable<Schedule> Get();

        IReadOnlyList<Schedule> GetAsStarted(DateTimeOffset toUtc, int batchSize);

        void Add(Schedule entry);

        void Update(Schedule entry);

        void UpdateMany(IEnumerable<Schedule> entries);

        void Delete(Schedule entry);
    }
}
