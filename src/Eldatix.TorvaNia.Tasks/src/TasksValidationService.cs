using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Tasks
{
    /// <summary>
    /// Registered by TasksModule; no caller asks it for a check.
    /// </summary>
    public class TasksValidationService : ITasksValidationService
    {
    }
}
