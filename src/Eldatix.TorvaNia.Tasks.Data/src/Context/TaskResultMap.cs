/*
 * Configures how TaskResult entities map to the Tasks.TaskResult table, with an identity key, a
 * bounded Name and a required customer.
 */
using Eldatix.TorvaNia.Tasks.Contracts;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    public class TaskResultMap : EntityTypeConfiguration<TaskResult>
    {
        public TaskResultMap()
        {
            // Primary key
            HasKey(x => x.Id);

            // Properties
            Property(t => t.Id).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            Property(x => x.Name).HasMaxLength(50);

            // TaskResultsRepository.Add copies this value onto the existing row when inserting a
            // duplicate fails.
            Property(x => x.LastCompleted).IsOptional();

            Property(x => x.CustomerId).IsRequired();

            // Table & Column Mappings
            ToTable(nameof(TaskResult), "Tasks");
        }
    }
}
