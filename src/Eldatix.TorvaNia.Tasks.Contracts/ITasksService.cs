using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Tasks.Contracts
{
    /// <summary>
    /// The task queue of one kind of task entry (implemented by TasksServiceBase).
    /// </summary>
    public interface ITasksServiceBase<T> where T : TaskEntry
    {
        IQueryable<T> Get();

        Guid CreateTask(T task, DateTimeOffset? scheduledTime = null);

        Guid CreateTask(string name, string parameter, string userName, int customerId, DateTimeOffset? scheduledTime = null);

        Guid EnsureTask(string name, string parameter, string userName, int customerId);

        bool EnsureTask(T entry, DateTimeOffset minimalCreatedTime);

        void Reset(Guid id, DateTimeOffset? scheduledTime, string userName = null, string parameter = null);

        DateTimeOffset? SetRunning(Guid id);

        DateTimeOffset? SetCompleted(Guid id, string result);

        DateTimeOffset? SetFailed(Guid id, string error);

        T[] GetTasksForExecution(string[] names, int count, int[] lowPriorityCustomers);

        bool IsOfTypeRunningOrReady(T entry, string[] nonConcurrentNames, Guid[] excludedIds, bool acrossCustomers);

        bool Delete(T entry);
    }

    /// <summary>
    /// The tasks service of a module (implemented by TasksService).
    /// </summary>
    public interface ITasksService : ITasksServiceBase<TaskEntry>
    {
        /// <summary>
        /// When the task of that name last completed; null when it never did.
        /// </summary>
        DateTimeOffset? GetLastCompleted(string name);

        Task WaitForTaskCompletionAsync(string task, DateTimeOffset breakPoint, CancellationToken token);

        Task WaitForCustomerTasksCompletionAsync(int customerId, CancellationToken token);

        TaskStateView State(Guid taskId);

        void Cancel(Guid taskId);
    }

    public interface IProgressService
    {
        Progress Get(Guid taskId);

        void Update(Progress progress);

        void Delete(Guid taskId);
    }

    public interface ITasksValidationService
    {
    }
}
