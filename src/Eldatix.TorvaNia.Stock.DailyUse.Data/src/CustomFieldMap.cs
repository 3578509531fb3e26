/*
 * Configures how Entity Framework stores custom field definitions in Stock.CustomField, with a
 * required name of up to 100 characters and required Entity, Type and IsMandatory values; the list
 * entries that belong to a field are mapped from CustomFieldListItemMap.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class CustomFieldMap : EntityTypeConfiguration<CustomField>
    {
        #region ctor

        public CustomFieldMap()
        {
            this.ConfigureAsSyncEntity();

            // Properties
            Property(x => x.Name)
                .IsRequired()
                .HasMaxLength(100);

            Property(x => x.Entity)
                .IsRequired();

            Property(x => x.Type)
                .IsRequired();

            Property(x => x.IsMandatory)
                .IsRequired();

            // Table & Column Mappings
            ToTable("CustomField", "Stock");
        }
        #endregion
    }


}
