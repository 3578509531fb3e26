/*
 * Configures how TaskEntry entities map to the Tasks.TaskEntry table, marking which columns are
 * required and bounding Name and UserName, and TasksDbContext registers it when the model is
 * built.
 */
using Eldatix.TorvaNia.Tasks.Contracts;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    public class TaskMap : EntityTypeConfiguration<TaskEntry>
    {
        public TaskMap()
        {
            // Primary key
            Property(x => x.Id).IsRequired();

            // Properties
            Property(x => x.Created).IsRequired();
            Property(x => x.Started).IsOptional();
            Property(x => x.Completed).IsOptional();
            // GetAsReady and ClearEntriesForCustomer filter on this column, so a task name must
            // fit in 50 characters to be stored.
            Property(x => x.Name).HasMaxLength(50);
            Property(x => x.CustomerId).IsRequired();
            Property(x => x.UserName).IsRequired().HasMaxLength(200);
            Property(x => x.Parameter).IsOptional();
            Property(x => x.Result).IsOptional();
            // GetAsReady and ClearEntriesForCustomer compare this column with integer casts of
            // TaskStatus values.
            Property(x => x.Status).IsRequired();
            Property(x => x.CancellationRequested).IsRequired();

            // Table & Column Mappings
            ToTable(nameof(TaskEntry), "Tasks");
        }
    }
}
