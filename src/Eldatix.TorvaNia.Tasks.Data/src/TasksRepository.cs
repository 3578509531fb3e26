/*
 * Stores TaskEntry rows, inheriting single-entry writes and batch claiming from
 * TasksRepositoryBase and adding bulk deletion per customer. ClearEntriesForCustomer runs one
 * parameterized DELETE per task name on the context's own connection, outside the change tracker,
 * so entities this context already tracks are not told of the deleted rows.
 */
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Tasks.Data.Context;
using System.Collections.Generic;
using System.Data.Common;

namespace Eldatix.TorvaNia.Tasks.Data
{
    public class TasksRepository : TasksRepositoryBase<TaskEntry>, ITasksRepository
    {
        /// <summary>
        /// Used as the schema part of table names in SQL, matching the Tasks schema the maps
        /// assign.
        /// </summary>
        protected override string DatabaseName => "Tasks";

        public TasksRepository(TasksDbContext context) : base(context)
        {

        }

        public void ClearEntriesForCustomer(int customerId, Dictionary<string, string[]> tasksToClear, bool completedOnly)
        {
            if (tasksToClear == null || tasksToClear.Count == 0)
            {
                return;
            }

            var tableName = typeof(TaskEntry).Name;
            var command = _context.Database.Connection.CreateCommand();

            try
            {
                command.CommandTimeout = 600;
                command.CommandType = System.Data.CommandType.Text;

                command.Connection.Open();
                foreach (var taskToClear in tasksToClear.Keys)
                {
                    // The one command is reused for every name, so the previous name's parameters
                    // must be cleared before new ones are added.
                    command.Parameters.Clear();
                    var resultsCondition = GetResultCondition(command, tasksToClear[taskToClear]);
                    var status = GetStatusCondition(completedOnly);

                    AddParameter(command, "@name", taskToClear);
                    command.CommandText =
                            $"DELETE {DatabaseName}.{tableName} WHERE [CustomerId]={customerId} {status} AND [Name]=@name {resultsCondition}";

                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                // Runs even when a delete throws, so the connection opened above gets closed and
                // the command disposed.
                if (command?.Connection.State == System.Data.ConnectionState.Open)
                {
                    command.Connection.Close();
                }

                command.Dispose();
            }
        }

        private string GetStatusCondition(bool completedOnly)
        {
            if (completedOnly)
            {
                return $" AND [Status]={(int)TaskStatus.Completed}";
            }

            return string.Empty;
        }

        private string GetResultCondition(DbCommand command, string[] results)
        {
            if (results == null || results.Length == 0)
            {
                return string.Empty;
            }

            // A blank first result matches rows whose Result is either NULL or empty.
            if (string.IsNullOrWhiteSpace(results[0]))
            {
                return " AND ([Result] IS NULL OR [Result] = '')";
            }

            AddParameter(command, "@result", results[0]);
            return " AND [Result] = @result";
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }
}
