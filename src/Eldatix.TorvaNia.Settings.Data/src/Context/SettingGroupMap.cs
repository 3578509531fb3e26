/*
 * Configures SettingGroup as an identifiable type whose name is limited to 100 characters, stored
 * in Settings.SettingGroup.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Settings.Contracts;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.Settings.Data.Context
{
    public class SettingGroupMap : EntityTypeConfiguration<SettingGroup>
    {
        public SettingGroupMap()
        {
            this.ConfigureAsIdentifyableType();
            
            Property(x => x.Name).HasMaxLength(100);

            // Every setting value must belong to exactly one group through SettingGroupInternalId,
            // which SettingValueRepository resolves from the group Id when it is unset.
            HasMany(x => x.SettingValues).WithRequired(x => x.Group).HasForeignKey(x => x.SettingGroupInternalId);

#pragma warning disable S125
            //Table
            ToTable("SettingGroup", "Settings");
#pragma warning restore S125
        }
    }
}
