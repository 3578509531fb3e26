/*
 * Configures how Entity Framework stores OneTimeCredential in the AccessControl.OneTimeCredential
 * table: shared conventions come first, then the required Password, UserId and Method columns.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.AccessControl.Lookups;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    /// <summary>
    /// Map that use for AccessControl OneTimeCredential table
    /// </summary>
    public class OneTimeCredentialMap : EntityTypeConfiguration<OneTimeCredential>
    {
        /// <summary>
        /// constructor class
        /// </summary>
        public OneTimeCredentialMap()
        {
            // Unlike the other maps here, this calls ConfigureAsEntity rather than
            // ConfigureAsSyncEntity, and it runs before the property rules below.
            this.ConfigureAsEntity();

            Property(x => x.Password).IsRequired().HasMaxLength(100);
            Property(x => x.UserId).IsRequired().HasMaxLength(100);
            Property(x => x.Method).IsRequired();

            ToTable("OneTimeCredential", "AccessControl");
        }
    }
}
