using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Application.Workflows.Tasks
{
    /// <summary>
    /// How a TaskAsyncWorker takes and runs its entries. Task names are RunnableTasks names.
    /// </summary>
    public class TaskWorkerOptions
    {
        /// <summary>
        /// Entries taken per poll.
        /// </summary>
        public int BatchSize { get; set; } = 1;

        /// <summary>
        /// Workers of one task list, the first included.
        /// </summary>
        public int MaximalNumberOfWorkersPerType { get; set; } = 1;

        /// <summary>
        /// How long a batch may run (or full batches may keep coming) before another worker is added.
        /// </summary>
        public TimeSpan MaximalWorkRunTime { get; set; } = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Base of the random postponement of an entry whose customer already runs a conflicting task.
        /// </summary>
        public TimeSpan ConcurrentTaskDelay { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Postponement of an entry whose customer cannot be found.
        /// </summary>
        public TimeSpan CustomerDoesNotExistDelay { get; set; } = TimeSpan.FromHours(1);

        /// <summary>
        /// Tasks that may run next to any other task of their customer.
        /// </summary>
        public HashSet<string> ConcurrentCustomerTasks { get; set; } = new HashSet<string>();

        /// <summary>
        /// Per task, the other tasks of the same customer it must not run next to.
        /// </summary>
        public Dictionary<string, string[]> NonConcurrentCustomerTasks { get; set; } = new Dictionary<string, string[]>();

        /// <summary>
        /// Tasks that must not run next to one of their kind of any customer.
        /// </summary>
        public HashSet<string> CrossCustomerTasks { get; set; } = new HashSet<string>();

        /// <summary>
        /// Tasks whose entries stay after their run, with their result.
        /// </summary>
        public HashSet<string> ResultKeptTasks { get; set; } = new HashSet<string>();

        /// <summary>
        /// Tasks whose results are written as system events.
        /// </summary>
        public HashSet<string> LoggedTasks { get; set; } = new HashSet<string>();

        public override string ToString()
        {
            return $"BatchSize: {BatchSize}, MaximalNumberOfWorkersPerType: {MaximalNumberOfWorkersPerType}, MaximalWorkRunTime: {MaximalWorkRunTime}, " +
                   $"ConcurrentTaskDelay: {ConcurrentTaskDelay}, CustomerDoesNotExistDelay: {CustomerDoesNotExistDelay}, " +
                   $"ConcurrentCustomerTasks: [{string.Join(",", ConcurrentCustomerTasks)}], " +
                   $"NonConcurrentCustomerTasks: [{string.Join(",", NonConcurrentCustomerTasks.Select(x => x.Key + ":" + string.Join("|", x.Value)))}], " +
                   $"CrossCustomerTasks: [{string.Join(",", CrossCustomerTasks)}], ResultKeptTasks: [{string.Join(",", ResultKeptTasks)}], LoggedTasks: [{string.Join(",", LoggedTasks)}]";
        }
    }
}
