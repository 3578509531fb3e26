/*
 * Configures CustomerSettings storage: the shared entity setup, a required MIME type of at most 50
 * characters, required content, and the CustomerSettings table in the Settings schema.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Data.Context
{
    public class CustomerSettingsMap : EntityTypeConfiguration<CustomerSettings>
    {
        public CustomerSettingsMap()
        {
            this.ConfigureAsEntity();
            
            Property(x => x.MimeType).IsRequired().HasMaxLength(50);
            Property(x => x.Content).IsRequired();
            
            //Table
            ToTable("CustomerSettings", "Settings");
        }
    }
}
