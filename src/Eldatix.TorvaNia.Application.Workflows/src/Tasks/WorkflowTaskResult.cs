namespace Eldatix.TorvaNia.Application.Workflows.Tasks
{
    /// <summary>
    /// The outcome of a task run; Result is stored as the task entry's result.
    /// </summary>
    public class WorkflowTaskResult
    {
        public string Result { get; set; }

        public bool IsSuccess { get; set; }

        public static WorkflowTaskResult Successful(string result)
        {
            return new WorkflowTaskResult { Result = result, IsSuccess = true };
        }
    }
}
