using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace TorvaNia.Services.Tests
{
    // In-memory stand-ins for the tasks repositories (019 runs these against SQL Server).
    internal sealed class InMemoryTasksRepository : ITasksRepository
    {
        public readonly List<TaskEntry> Items = new List<TaskEntry>();

        public void Add(TaskEntry entry) => Items.Add(entry);

        /// <summary>
        /// Stores nothing.
        /// </summary>
        public void Update(TaskEntry entry)
        {
        }

        public void Delete(TaskEntry entry) => Items.Remove(entry);

        public IQueryable<TaskEntry> Get() => Items.AsQueryable();

        // The same selection as 019's UPDATE ... OUTPUT query: New entries due now, oldest first, marked Processing.
        public IEnumerable<TaskEntry> GetAsReady(string[] names, int count, params int[] lowPriorityCustomers)
        {
            // Only New entries of the given names created before now. Entries of low-priority
            // customers sort after all others, then oldest first; count caps the batch. With count
            // 2, a low-priority entry from an hour ago loses to two others from a minute ago.
            var ready = Items.Where(x => names.Contains(x.Name) && x.Status == TaskStatus.New && x.Created < DateTimeOffset.UtcNow)
                .OrderBy(x => lowPriorityCustomers.Contains(x.CustomerId) ? 1 : 0).ThenBy(x => x.Created).Take(count).ToList();
            // Marked Processing so a second call does not hand them out again.
            ready.ForEach(x => x.Status = TaskStatus.Processing);
            return ready;
        }

        /// <summary>
        /// Clears nothing.
        /// </summary>
        public void ClearEntriesForCustomer(int customerId, Dictionary<string, string[]> tasksToClear, bool completedOnly)
        {
        }
    }

    internal sealed class InMemoryTaskResultsRepository : ITaskResultsRepository
    {
        public readonly List<TaskResult> Items = new List<TaskResult>();

        public void Add(TaskResult entry) => Items.Add(entry);

        public void Update(TaskResult entry)
        {
        }

        public IQueryable<TaskResult> Get() => Items.AsQueryable();
    }

    internal sealed class InMemoryProgressRepository : IProgressRepository
    {
        public readonly List<Progress> Items = new List<Progress>();

        public IQueryable<Progress> Get() => Items.AsQueryable();

        public void Add(Progress entry) => Items.Add(entry);

        public void Update(Progress entry)
        {
        }

        public void Delete(Progress entry) => Items.Remove(entry);
    }

    internal sealed class InMemoryScheduleRepository : IScheduleRepository
    {
        public readonly List<Schedule> Items = new List<Schedule>();

        public IQueryable<Schedule> Get() => Items.AsQueryable();

        /// <summary>
        /// A null NextRun counts as due; entries already started are skipped. Started is not set
        /// here, so a second call returns the same entries.
        /// </summary>
        public IReadOnlyList<Schedule> GetAsStarted(DateTimeOffset toUtc, int batchSize) => Items.Where(x => (x.NextRun == null || x.NextRun <= toUtc) && x.Started == null).Take(batchSize).ToList();

        public void Add(Schedule entry) => Items.Add(entry);

        public void Update(Schedule entry)
        {
        }

        public void UpdateMany(IEnumerable<Schedule> entries)
        {
        }

        public void Delete(Schedule entry) => Items.Remove(entry);
    }
}
