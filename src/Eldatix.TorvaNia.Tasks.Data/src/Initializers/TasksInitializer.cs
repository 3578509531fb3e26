/*
 * Brings the database up to the latest migration from TasksDbContextMigrationsConfiguration on
 * first use of the context.
 */
using Eldatix.TorvaNia.Tasks.Data.Context;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Tasks.Data.Initializers
{
    /// <summary>
    /// Database initializer for the <see cref="TasksDbContext"/>.
    /// </summary>
    public class TasksInitializer : MigrateDatabaseToLatestVersion<TasksDbContext, TasksDbContextMigrationsConfiguration>
    {
        /// <summary>
        /// True makes migration use the connection of the context being initialized rather than one
        /// built from configuration.
        /// </summary>
        public TasksInitializer(bool useSuppliedContext)
            : base(useSuppliedContext)
        {
        }
    }
}
