/*
 * Maps CustomerSettingsView as a sync entity onto AccessControl.CustomerSettingsView, setting
 * which columns are required and how long string columns may be.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
	public class CustomerSettingsViewMap : EntityTypeConfiguration<CustomerSettingsView>
	{
        public CustomerSettingsViewMap()
		{
			this.ConfigureAsSyncEntity();

			// Required columns are non-nullable, and Entity Framework validation rejects a null
			// value before saving.
			Property(x => x.BrandId).IsRequired();
			// HasMaxLength(50) limits the column to 50 characters, and validation rejects a
			// 51-character short name.
			Property(x => x.CustomerShortName).HasMaxLength(50).IsRequired();
            Property(x => x.MimeType).HasMaxLength(50);
            Property(x => x.Content);
            Property(x => x.IsTrial);
            Property(x => x.TrialExpiration);
            Property(x => x.MessageToCustomer).HasMaxLength(200);
            Property(x => x.CloudBaseUrl).HasMaxLength(400);
            Property(x => x.ApexClientId).HasMaxLength(50);
            Property(x => x.ApexSecret).HasMaxLength(50);
            Property(x => x.State).IsRequired();
            // This column is nullable, so a customer may have no value here.
            Property(x => x.LegalDocumentsAccepted).IsOptional();
            this.ToTable("CustomerSettingsView", "AccessControl");
		}
	}
}
