/*
 * Keeps task entries together with one completion record per task name and customer, stored in a
 * separate results repository. Waiting methods poll those records or the entries on a fixed delay
 * until a condition holds or the token is cancelled. AfterSet writes the entry's completion time
 * into the matching record and retries on primary-key conflicts. State and Cancel look up an entry
 * by id, and State joins its status with whatever the progress service holds for that id.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Tasks.Contracts;
using TaskStatus = Eldatix.TorvaNia.Tasks.Contracts.TaskStatus;

namespace Eldatix.TorvaNia.Tasks
{
    public class TasksService : TasksServiceBase<TaskEntry>, ITasksService, ITasksServiceBase<TaskEntry>
    {
        private readonly ITaskResultsRepository _taskResultsRepository;
        private readonly IProgressService _progressService;

        public TasksService(ITasksRepository repository, ITaskResultsRepository taskResultsRepository, IProgressService progressService)
            : base(repository)
        {
            _taskResultsRepository = taskResultsRepository;
            _progressService = progressService;
        }

        public DateTimeOffset? GetLastCompleted(string name)
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            // Returns null when the current customer has no record for this name.
            return _taskResultsRepository.Get().FirstOrDefault(task => task.Name == name && task.CustomerId == customerId)?.LastCompleted;
        }

        public async Task WaitForTaskCompletionAsync(string task, DateTimeOffset breakPoint, CancellationToken token)
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            // Polls every 500 ms until a record newer than breakPoint appears; SingleOrDefault
            // throws if two records match the same customer and name.
            while (_taskResultsRepository.Get().SingleOrDefault(x =>
                       x.CustomerId == customerId &&
                       x.Name == task &&
                       x.LastCompleted > breakPoint) == null)
            {
                // Checked before each delay so a cancelled token ends the loop even if the delay
                // itself would not be reached.
                token.ThrowIfCancellationRequested();
                await Task.Delay(500, token);
            }
        }

        public async Task WaitForCustomerTasksCompletionAsync(int customerId, CancellationToken token)
        {
            // Loops as long as any entry for the customer is Running, rechecking every three
            // seconds.
            while (Repository.Get().FirstOrDefault(x =>
                       x.CustomerId == customerId && 
                       x.Status == TaskStatus.Running) != null)
            {
                token.ThrowIfCancellationRequested();
                await Task.Delay(TimeSpan.FromSeconds(3), token);
            }
        }

        /// <summary>
        /// Shared by all instances, and used only to spread out retry sleeps.
        /// </summary>
        private static readonly Random RandomGenerator = new Random((int)DateTimeOffset.UtcNow.Ticks);

        protected override void AfterSet(TaskEntry task)
        {
            AddOrUpdateTaskResult(task);
        }

        /// <summary>
        /// Prefers a completion record newer than minimalCreatedTime and returns its completion
        /// time; otherwise returns the creation time of a matching entry, or null when neither
        /// exists.
        /// </summary>
        protected override DateTimeOffset? GetLastEnsureTime(TaskEntry entry, DateTimeOffset minimalCreatedTime,
            TaskStatus[] allowedStatuses = null)
        {
            var lastTaskResult = _taskResultsRepository.Get().FirstOrDefault(x => 
                x.CustomerId == entry.CustomerId 
                && x.Name == entry.Name
                && x.LastCompleted > minimalCreatedTime);

            if (lastTaskResult != null)
            {
                return lastTaskResult.LastCompleted;
            }

            // With no statuses given, only entries whose status is the enum's default value count
            // as matches.
            allowedStatuses = allowedStatuses ?? new[] { default(TaskStatus) };

            var task = Repository.Get().FirstOrDefault(existingTask => 
                allowedStatuses.Contains(existingTask.Status) &&
                existingTask.Name == entry.Name &&
                existingTask.Parameter == entry.Parameter &&
                existingTask.CustomerId == entry.CustomerId);
                return task?.Created;
        }

        private void AddOrUpdateTaskResult(TaskEntry task, int tryNumber = 1)
        {
            // The lookup is repeated on every attempt, so a retry after a conflicting insert finds
            // the new row and updates it instead.
            var taskResult = _taskResultsRepository.Get().FirstOrDefault(t => t.Name == task.Name && t.CustomerId == task.CustomerId);
            try
            {
                if (taskResult == null)
                {
                    _taskResultsRepository.Add(new TaskResult
                    {
                        Name = task.Name,
                        CustomerId = task.CustomerId,
                        LastCompleted = task.Completed
                    });
                }
                else
                {
                    taskResult.LastCompleted = task.Completed;
                    _taskResultsRepository.Update(taskResult);
                }
            }
            catch (Exception e) when (e.IsPrimaryKeyConstraintsValidationException())
            {
                // tryNumber starts at 1, so failures at attempts 1 to 3 retry and the fourth
                // consecutive failure is rethrown.
                if (tryNumber > 3)
                {
                    throw;
                }

                e.ResolveConstraintsValidationExceptionAsDetached();
                // Backoff grows with the attempt: on attempt 2 the sleep is 2 times 10 to 99 ms,
                // so 20 to 198 ms, blocking the calling thread.
                Thread.Sleep(tryNumber * RandomGenerator.Next(10, 100));
                AddOrUpdateTaskResult(task, ++tryNumber);
            }
        }

        public override bool Delete(TaskEntry entry)
        {
            // Progress for the entry is removed before the entry itself.
            _progressService.Delete(entry.Id);
            return base.Delete(entry);
        }

        public TaskStateView State(Guid taskId)
        {
            // An unknown id yields null through GetProgressView.
            var task = Repository.Get().Where(x => x.Id == taskId).SingleOrDefault();
            return GetProgressView(task);
        }

        public void Cancel(Guid taskId)
        {
            var task = Repository.Get().SingleOrDefault(x => x.Id == taskId);
            // An unknown id is ignored; a found entry only gets its flag set and saved.
            if (task != null)
            {
                task.CancellationRequested = true;
                Repository.Update(task);
            }
        }

        private TaskStateView GetProgressView(TaskEntry task)
        {
            if (task == null)
            {
                return null;
            }

            // Progress is left null when the progress service has nothing for this task.
            var progress = _progressService.Get(task.Id);
            return new TaskStateView
            {
                TaskStatus = task.Status,
                CancellationRequested = task.CancellationRequested,
                Progress = progress != null
                    ? new TaskStateView.ProgressView
                    {
                        Total = progress.Total,
                        Current = progress.TaskProgress,
                        Message = progress.Message
                    }
                    : null
            };
        }
    }
}
