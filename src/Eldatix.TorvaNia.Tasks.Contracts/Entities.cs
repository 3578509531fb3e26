using System;

namespace Eldatix.TorvaNia.Tasks.Contracts
{
    /// <summary>
    /// Stored as an int in Tasks.TaskEntry.Status (2 is a completed task, as the migrations read it).
    /// </summary>
    public enum TaskStatus
    {
        New = 0,
        Running = 1,
        Completed = 2,
        Exception = 3,
        Processing = 4,
        Successful = Completed
    }

    /// <summary>
    /// A queued run of a named task for one customer (table Tasks.TaskEntry).
    /// </summary>
    public class TaskEntry
    {
        public Guid Id { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset? Started { get; set; }

        public DateTimeOffset? Completed { get; set; }

        public string Name { get; set; }

        public int CustomerId { get; set; }

        public string UserName { get; set; }

        public string Parameter { get; set; }

        public string Result { get; set; }

        public TaskStatus Status { get; set; }

        public bool CancellationRequested { get; set; }
    }

    /// <summary>
    /// When a named task last completed for a customer (table Tasks.TaskResult).
    /// </summary>
    public class TaskResult
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int CustomerId { get; set; }

        public DateTimeOffset? LastCompleted { get; set; }
    }

    /// <summary>
    /// The progress a running task reports (table Tasks.Progress).
    /// </summary>
    public class Progress
    {
        public int Id { get; set; }

        public Guid TaskEntryId { get; set; }

        public virtual TaskEntry TaskEntry { get; set; }

        public int CustomerId { get; set; }

        public int? Total { get; set; }

        public int? TaskProgress { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// A cron schedule that queues a task (table Tasks.Schedule).
    /// </summary>
    public class Schedule
    {
        public int Id { get; set; }

        public string TaskName { get; set; }

        public string Parameter { get; set; }

        public int CustomerId { get; set; }

        public string CronExpression { get; set; }

        public DateTimeOffset? NextRun { get; set; }

        public DateTimeOffset? StartDate { get; set; }

        public DateTimeOffset? EndDate { get; set; }

        public DateTimeOffset? Started { get; set; }
    }

    /// <summary>
    /// The state of one task as the callers see it.
    /// </summary>
    public class TaskStateView
    {
        public TaskStatus TaskStatus { get; set; }

        public bool CancellationRequested { get; set; }

        public ProgressView Progress { get; set; }

        public class ProgressView
        {
            public int? Total { get; set; }

            public int? Current { get; set; }

            public string Message { get; set; }
        }
    }
}
