/*
 * Migration settings for TasksDbContext: schema changes come only from explicit migrations, and
 * each migration command may run for up to 180 seconds.
 */
using System.Data.Entity.Migrations;

namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    /// <summary>
    /// Migrations configuration for the <see cref="TasksDbContext"/>.
    /// </summary>
    public class TasksDbContextMigrationsConfiguration : DbMigrationsConfiguration<TasksDbContext>
    {
        public TasksDbContextMigrationsConfiguration()
        {
            AutomaticMigrationsEnabled = false;
            // Identifies this context's rows in the migrations history table, so changing it makes
            // existing databases look as if no migration had been applied.
            ContextKey = "Eldatix.TorvaNia.MasterData.Data.Contexts.TasksDbContext";
            CommandTimeout = 180;
        }
    }
}
