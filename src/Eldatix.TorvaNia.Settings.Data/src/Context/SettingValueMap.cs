/*
 * Maps SettingValue to the SettingValue table in the Settings schema and caps four string columns,
 * applying the shared ConfigureAsEntity setup first.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.Settings.Data.Context
{
    public class SettingValueMap : EntityTypeConfiguration<SettingValue>
    {
        public SettingValueMap()
        {
            this.ConfigureAsEntity();

            // These column limits are set after ConfigureAsEntity runs.
            Property(x => x.SettingGroupId).HasMaxLength(50);
            Property(x => x.Value).HasMaxLength(4000);
            Property(x => x.DataType).HasMaxLength(50);
            Property(x => x.AllowedValues).HasMaxLength(400);

            ToTable("SettingValue", "Settings");
        }
    }
}
