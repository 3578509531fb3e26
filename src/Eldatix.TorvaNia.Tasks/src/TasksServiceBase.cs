using System;
using System.Linq;
using Eldatix.TorvaNia.Tasks.Contracts;
using TaskStatus = Eldatix.TorvaNia.Tasks.Contracts.TaskStatus;

namespace Eldatix.TorvaNia.Tasks
{
    /// <summary>
    /// The task queue: entries are created as New, taken for execution (Processing), run
    /// (Running) and end as Completed or Exception.
    /// </summary>
    public abstract class TasksServiceBase<T> : ITasksServiceBase<T> where T : TaskEntry, new()
    {
        protected TasksServiceBase(ITasksRepositoryBase<T> repository)
        {
            Repository = repository;
        }

        protected ITasksRepositoryBase<T> Repository { get; }

        public virtual IQueryable<T> Get()
        {
            return Repository.Get();
        }

        /// <summary>
        /// Queues the task; a scheduled time in the future delays its run (entries are taken only
        /// once Created lies in the past).
        /// </summary>
        public virtual Guid CreateTask(T task, DateTimeOffset? scheduledTime = null)
        {
            if (task.Id == Guid.Empty)
            {
                task.Id = Guid.NewGuid();
            }

            task.Created = scheduledTime ?? DateTimeOffset.UtcNow;
            task.Started = null;
            task.Completed = null;
            task.Status = TaskStatus.New;
            Repository.Add(task);
            return task.Id;
        }

        public Guid CreateTask(string name, string parameter, string userName, int customerId, DateTimeOffset? scheduledTime = null)
        {
            return CreateTask(new T { Name = name, Parameter = parameter, UserName = userName, CustomerId = customerId }, scheduledTime);
        }

        /// <summary>
        /// Gives the id of the same task still waiting to run, else queues a new one.
        /// </summary>
        public virtual Guid EnsureTask(string name, string parameter, string userName, int customerId)
        {
            var waiting = Repository.Get().FirstOrDefault(x => x.Name == name && x.Parameter == parameter && x.CustomerId == customerId && x.Status == TaskStatus.New);
            return waiting?.Id ?? CreateTask(name, parameter, userName, customerId);
        }

        /// <summary>
        /// Queues the entry unless the same task completed or was queued after the given time.
        /// </summary>
        public virtual bool EnsureTask(T entry, DateTimeOffset minimalCreatedTime)
        {
            if (GetLastEnsureTime(entry, minimalCreatedTime).HasValue)
            {
                return false;
            }

            CreateTask(entry);
            return true;
        }

        protected abstract DateTimeOffset? GetLastEnsureTime(T entry, DateTimeOffset minimalCreatedTime, TaskStatus[] allowedStatuses = null);

        /// <summary>
        /// Puts the entry back in the queue as New, to run at the scheduled time (now when none).
        /// </summary>
        public virtual void Reset(Guid id, DateTimeOffset? scheduledTime, string userName = null, string parameter = null)
        {
            var task = Repository.Get().SingleOrDefault(x => x.Id == id);
            if (task == null)
            {
                return;
            }

            task.Status = TaskStatus.New;
            task.Created = scheduledTime ?? DateTimeOffset.UtcNow;
            task.Started = null;
            task.Completed = null;
            task.UserName = userName ?? task.UserName;
            task.Parameter = parameter ?? task.Parameter;
            Repository.Update(task);
        }

        /// <summary>
        /// Gives the start time; null when the entry is gone or its cancellation was requested.
        /// </summary>
        public virtual DateTimeOffset? SetRunning(Guid id)
        {
            var task = Repository.Get().SingleOrDefault(x => x.Id == id);
            if (task == null || task.CancellationRequested)
            {
                return null;
            }

            task.Status = TaskStatus.Running;
            task.Started = DateTimeOffset.UtcNow;
            Repository.Update(task);
            return task.Started;
        }

        public virtual DateTimeOffset? SetCompleted(Guid id, string result)
        {
            return Set(id, TaskStatus.Completed, result);
        }

        public virtual DateTimeOffset? SetFailed(Guid id, string error)
        {
            return Set(id, TaskStatus.Exception, error);
        }

        private DateTimeOffset? Set(Guid id, TaskStatus status, string result)
        {
            var task = Repository.Get().SingleOrDefault(x => x.Id == id);
            if (task == null)
            {
                return null;
            }

            task.Status = status;
            task.Result = result;
            task.Completed = DateTimeOffset.UtcNow;
            Repository.Update(task);
            AfterSet(task);
            return task.Completed;
        }

        /// <summary>
        /// Runs after an entry has ended (completed or failed).
        /// </summary>
        protected virtual void AfterSet(T task)
        {
        }

        public virtual T[] GetTasksForExecution(string[] names, int count, int[] lowPriorityCustomers)
        {
            return Repository.GetAsReady(names, count, lowPriorityCustomers).ToArray();
        }

        /// <summary>
        /// Whether another entry of the same name (or of a name that must not run beside it) is
        /// running or waiting to run, for the same customer unless across customers.
        /// </summary>
        public virtual bool IsOfTypeRunningOrReady(T entry, string[] nonConcurrentNames, Guid[] excludedIds, bool acrossCustomers)
        {
            var names = new[] { entry.Name }.Concat(nonConcurrentNames ?? new string[0]).ToArray();
            excludedIds = excludedIds ?? new Guid[0];
            return Repository.Get().Any(x =>
                names.Contains(x.Name) &&
                !excludedIds.Contains(x.Id) &&
                (acrossCustomers || x.CustomerId == entry.CustomerId) &&
                (x.Status == TaskStatus.Running || x.Status == TaskStatus.Processing));
        }

        public virtual bool Delete(T entry)
        {
            var task = Repository.Get().SingleOrDefault(x => x.Id == entry.Id);
            if (task == null)
            {
                return false;
            }

            Repository.Delete(task);
            return true;
        }
    }
}
