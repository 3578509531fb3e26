/*
 * Configures how Schedule entities map to the Tasks.Schedule table, with an identity key, a
 * required task name, customer and cron expression, and optional timing columns.
 */
using Eldatix.TorvaNia.Tasks.Contracts;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    public class ScheduleMap : EntityTypeConfiguration<Schedule>
    {
        public ScheduleMap()
        {
            // Primary key
            HasKey(x => x.Id);

            // Properties
            Property(t => t.Id).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            Property(x => x.TaskName).HasMaxLength(50).IsRequired();

            Property(x => x.Parameter).HasMaxLength(400).IsOptional();

            Property(x => x.CustomerId).IsRequired();

            Property(x => x.CronExpression).IsRequired();

            // Rows with a null NextRun count as due in ScheduleRepository.GetAsStarted.
            Property(x => x.NextRun).IsOptional();

            Property(x => x.StartDate).IsOptional();
            
            Property(x => x.EndDate).IsOptional();

            // Null means the schedule is not yet claimed, and GetAsStarted only picks rows where
            // this is null and then sets it to the server's UTC time.
            Property(x => x.Started).IsOptional();

            // Table & Column Mappings
            ToTable(nameof(Schedule), "Tasks");
        }
    }
}
