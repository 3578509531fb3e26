/*
 * Plugs a daily-use task service into TasksService, passing its repositories and progress service
 * straight to the base constructor.
 */
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    public sealed class DailyUseTasksService : TasksService
    {
        public DailyUseTasksService(
            ITasksRepository repository,
            ITaskResultsRepository taskResultsRepository,
            IProgressService progressService)
            : base(repository, taskResultsRepository, progressService)
        {
        }

        /// <summary>
        /// The empty override means nothing extra runs in this hook after a task is set.
        /// </summary>
        protected override void AfterSet(TaskEntry task)
        {
        }
    }
}
