namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    /// <summary>
    /// Schema and table names of the tasks database, as the maps name them.
    /// </summary>
    public static class Constants
    {
        public const string TasksSchema = "Tasks";
        public const string TaskEntryTableName = "TaskEntry";
        public const string TaskProgressTableName = "Progress";
        public const string TaskScheduleTableName = "Schedule";
    }
}
