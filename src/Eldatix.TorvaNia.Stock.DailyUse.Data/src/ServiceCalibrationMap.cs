/*
 * Maps service and calibration settings to the Stock.ServiceCalibration table, flattening grouped
 * values such as the time intervals, lead time and tool life into named columns, and ties each
 * record to one item, which holds at most one such record.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class ServiceCalibrationMap : EntityTypeConfiguration<ServiceCalibration>
    {
        public ServiceCalibrationMap()
        {
            this.ConfigureAsSyncEntity();

            Property(x => x.ServiceVendorId).HasMaxLength(50);

            //TimeInterval
            Property(x => x.TimeInterval.Hours).HasColumnName("TimeIntervalHours");
            // Naming each nested member overrides Entity Framework's default complex-type column
            // names, which would look like TimeInterval_Days.
            Property(x => x.TimeInterval.Days).HasColumnName("TimeIntervalDays");
            Property(x => x.TimeInterval.Weeks).HasColumnName("TimeIntervalWeeks");

            //TimeAfterFirstUse
            Property(x => x.TimeAfterFirstUse.Value).HasColumnName("TimeAfterFirstUse");
            Property(x => x.TimeAfterFirstUse.Units).HasColumnName("TimeAfterFirstUseUnits");

            //LeadTime
            Property(x => x.LeadTime.Value).HasColumnName("LeadTimeValue");
            // LeadTime's value column carries a Value suffix, unlike TimeAfterFirstUse, whose
            // value column has none.
            Property(x => x.LeadTime.Units).HasColumnName("LeadTimeUnits");

            //TimePicked
            Property(x => x.TimePicked.Hours).HasColumnName("TimePickedHours");
            Property(x => x.TimePicked.Days).HasColumnName("TimePickedDays");
            Property(x => x.TimePicked.Weeks).HasColumnName("TimePickedWeeks");

            Property(x => x.Code).HasMaxLength(50);
            // This column name equals the property name, which Entity Framework would use anyway.
            Property(x => x.MinQuantityForService).HasColumnName("MinQuantityForService");

            // Tool life
            Property(x => x.ToolLife.Value).HasColumnName("ToolLifeValue");
            Property(x => x.ToolLife.Unit).HasColumnName("ToolLifeUnit");

            //[Relationships]
            Property(x => x.RestockFromServiceAs).IsOptional();
            // This is a one-to-zero-or-one link with no foreign key property, and MapKey names the
            // ItemInternalId column that Entity Framework adds to this table to hold the item
            // reference.
            HasRequired(x => x.Item).WithOptional(x => x.ServiceCalibration).Map(x => { x.MapKey("ItemInternalId"); });
            ToTable("ServiceCalibration", "Stock");
        }
    }
}
