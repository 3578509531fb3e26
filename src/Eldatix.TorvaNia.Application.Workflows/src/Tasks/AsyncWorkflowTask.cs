using System;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Application.Workflows.Tasks
{
    /// <summary>
    /// One run of a queued task entry: TaskAsyncWorker creates it for the entry, awaits
    /// ExecuteAsync and then CleanUpAsync, also when the work failed.
    /// </summary>
    public abstract class AsyncWorkflowTask
    {
        protected AsyncWorkflowTask(Guid id, string userName, string parameter, IProgressService progressService = null)
        {
            Id = id;
            UserName = userName;
            Parameter = parameter;
            ProgressService = progressService;
        }

        public Guid Id { get; }

        public string UserName { get; }

        public string Parameter { get; }

        public abstract string Name { get; }

        protected IProgressService ProgressService { get; }

        public Task<WorkflowTaskResult> ExecuteAsync(CancellationToken cancellationToken)
        {
            return DoWorkAsync(cancellationToken);
        }

        public Task CleanUpAsync(CancellationToken cancellationToken)
        {
            return DoCleanUpAsync(cancellationToken);
        }

        protected abstract Task<WorkflowTaskResult> DoWorkAsync(CancellationToken cancellationToken);

        protected virtual Task DoCleanUpAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
