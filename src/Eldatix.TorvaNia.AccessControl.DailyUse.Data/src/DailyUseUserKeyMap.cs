/*
 * Maps DailyUseUserKey onto AccessControl.DailyUseUserKey with the plain entity setup rather than
 * the sync-entity setup, and requires Number, Type and a UserId of at most 50 characters.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
	public class DailyUseUserKeyMap : EntityTypeConfiguration<DailyUseUserKey>
	{
		public DailyUseUserKeyMap()
		{
			this.ConfigureAsEntity();

			Property(x => x.Number).IsRequired();
			Property(x => x.Type).IsRequired();
			Property(x => x.UserId).HasMaxLength(50).IsRequired();
			this.ToTable("DailyUseUserKey","AccessControl");
		}
	}
}
