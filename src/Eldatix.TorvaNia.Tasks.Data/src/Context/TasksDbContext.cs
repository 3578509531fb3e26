/*
 * Entity Framework context over the four Tasks tables, which the repositories in this project take
 * through their constructors, and each map class registered in OnModelCreating supplies one
 * entity's table and column rules.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Tasks.Contracts;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    /// <summary>
    /// This class represents the Entity Framework context used for data access for tasks.
    /// On instatiation it will auto configure the database context according to the configuration.
    /// </summary>
    [DbConfigurationType(typeof(EFCustomConfiguration))]
    public class TasksDbContext : DbContext
    {
        /// <summary>
        /// Connection name or string used by the parameterless constructor.
        /// </summary>
        public const string TasksDbName = "TorvaNiaAdministration";
        public const string DailyUseTasksDbName = "TorvaNiaDailyUse";

        public TasksDbContext()
            : this(TasksDbName)
        { }

        public TasksDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            // Lazy loading works through these proxies, so both must stay enabled for navigation
            // properties to load on first access.
            Configuration.ProxyCreationEnabled = true;
            Configuration.LazyLoadingEnabled = true;
            Configuration.AutoDetectChangesEnabled = true;
        }

        public DbSet<TaskEntry> Tasks { get; set; }

        public DbSet<TaskResult> TaskResults { get; set; }
        public DbSet<Progress> Progresses { get; set; }

        public DbSet<Schedule> Schedules { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without the pluralizing convention, any entity without an explicit table name maps
            // to a singular table name, and the four maps name their tables explicitly.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();

            // Each map must be added here for its table name, keys and column rules to take
            // effect.
            modelBuilder.Configurations.Add(new TaskMap());
            modelBuilder.Configurations.Add(new TaskResultMap());
            modelBuilder.Configurations.Add(new ProgressMap());
            modelBuilder.Configurations.Add(new ScheduleMap());
        }
    }
}
