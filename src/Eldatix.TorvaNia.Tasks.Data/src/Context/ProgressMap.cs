/*
 * Configures how Progress entities map to the Tasks.Progress table, with an identity key, a
 * required TaskEntry link and column limits, and TasksDbContext registers it when the model is
 * built.
 */
using Eldatix.TorvaNia.Tasks.Contracts;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    public class ProgressMap : EntityTypeConfiguration<Progress>
    {
        public ProgressMap()
        {
            // Primary key
            HasKey(x => x.Id);

            // Properties
            Property(t => t.Id).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            // WithMany() without an argument leaves TaskEntry with no collection of its progress
            // rows, and the required link makes TaskEntryId a non-nullable foreign key.
            HasRequired(x => x.TaskEntry).WithMany().HasForeignKey(x => x.TaskEntryId);

            Property(x => x.CustomerId).IsRequired();

            Property(x => x.Total).IsOptional();

            Property(x => x.TaskProgress).IsOptional();

            // A message over 400 characters fails validation on save, which ProgressRepository
            // reports as InvalidOperationException.
            Property(x => x.Message).HasMaxLength(400);

            // Table & Column Mappings
            ToTable(nameof(Progress), "Tasks");
        }
    }
}
