/*
 * Maps the Item entity to Stock.Item, the row that the assignment, notification, translation and
 * custom-field tables point at. Besides its own scalar columns, it flattens nested value objects
 * (vendor, manufacturer, usage cost, loan time, units) into explicitly named columns on the same
 * row. The links to device and location assignments are declared here and again in their own maps,
 * and both sides name ItemInternalId, so a change on one side must be matched on the other.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
	public class ItemMap : EntityTypeConfiguration<Item>
	{
		public ItemMap()
		{
			this.ConfigureAsSyncEntity<Item>();

			this.Property(x => x.Name)
				.HasMaxLength(100)
				.IsRequired();

			this.Property(x => x.ExternalId)
				.HasMaxLength(100)
				.IsRequired();

			this.Property(x => x.Type).IsRequired();
			this.Property(x => x.Status).IsRequired();

			this.Property(x => x.CatalogId)
				.HasMaxLength(50)
				.IsOptional();

			this.Property(x => x.Source).IsOptional();

			this.HasMany(x => x.ItemQuantityPreferences)
				.WithRequired(x => x.Item)
				.HasForeignKey(x => x.ItemInternalId);

			this.HasMany(x => x.ItemQuantitySettings)
				.WithRequired(x => x.Item)
				.HasForeignKey(x => x.ItemInternalId);

			this.HasMany(x => x.ItemNotification)
				.WithRequired(x => x.Item)
				.HasForeignKey(x => x.ItemInternalId);

			//Vendor properties
			this.Property(x => x.VendorItem.VendorId)
				.HasMaxLength(50)
				.HasColumnName("VendorId")
				.IsOptional();
			// Without a column name, EF names nested complex-type properties like
			// VendorItem_OrderCode. These explicit names give flat Vendor-prefixed columns
			// instead, and renaming one renames the database column.
			this.Property(x => x.VendorItem.OrderCode)
				.HasMaxLength(50)
				.HasColumnName("VendorOrderCode")
				.IsOptional();
			this.Property(x => x.VendorItem.PricePerPiece)
				.HasColumnName("VendorPricePerPiece")
				.IsOptional();
			// Precision 18 + 18 gives decimal(36,18): 36 digits in total, 18 of them after the
			// point, which leaves 18 before it. The other price columns keep the model's default
			// decimal precision.
			this.Property(x => x.VendorItem.GrossPricePerPiece)
				.HasColumnName("VendorGrossPricePerPiece")
				.HasPrecision(18 + 18, 18)
				.IsOptional();
			// Unlike its neighbours, the bar code has no IsOptional call, so it keeps the
			// nullability its CLR type implies.
			this.Property(x => x.VendorItem.BarCode)
				.HasMaxLength(50)
				.HasColumnName("VendorBarCode");
			this.Property(x => x.VendorItem.PurchasePackageQuantity)
				.HasColumnName("VendorPurchasePackageQuantity")
				.IsOptional();
			this.Property(x => x.VendorItem.PackageDimension.X)
				.HasColumnName("VendorPackageDimensionX");
			this.Property(x => x.VendorItem.PackageDimension.Y)
				.HasColumnName("VendorPackageDimensionY");
			this.Property(x => x.VendorItem.PackageDimension.Z)
				.HasColumnName("VendorPackageDimensionZ");
			this.Property(x => x.VendorItem.LeadTime.Value)
				.HasColumnName("VendorLeadTime");
			this.Property(x => x.VendorItem.LeadTime.Units)
				.HasColumnName("VendorLeadTimeUnits");
			this.Property(x => x.VendorItem.VendorName)
				.HasColumnName("VendorName").HasMaxLength(100);
			this.Property(x => x.VendorItem.VendorExternalId)
				.HasColumnName("VendorExternalId").HasMaxLength(100);

			//Cost properties
			this.Property(x => x.ManufacturerItem.ManufacturerId)
				.HasMaxLength(50)
				.HasColumnName("ManufacturerId");
			this.Property(x => x.ManufacturerItem.ManufacturerName)
				.HasMaxLength(100)
				.HasColumnName("ManufacturerName");
			this.Property(x => x.ManufacturerItem.ManufacturerExternalId)
				.HasMaxLength(100)
				.HasColumnName("ManufacturerExternalId");
			this.Property(x => x.ManufacturerItem.OrderCode)
				.HasMaxLength(50)
				.HasColumnName("ManufacturerOrderCode");
			this.Property(x => x.GtcClassification)
				.HasMaxLength(50);
			// The usage cost period columns carry no UsageCost prefix. TimePeriodUnits and
			// TimePeriodValue therefore belong to usage cost, not to loan time.
			this.Property(x => x.UsageCost.Cost)
				.HasColumnName("UsageCost");
			this.Property(x => x.UsageCost.Structure)
				.HasColumnName("UsageCostStructure");
			this.Property(x => x.UsageCost.TimePeriod.Units)
				.HasColumnName("TimePeriodUnits");
			this.Property(x => x.UsageCost.TimePeriod.Value)
				.HasColumnName("TimePeriodValue");

			// Loan time
			this.Property(x => x.HasLoanTime)
				.HasColumnName("HasLoanTime")
				.IsRequired();
			// Loan-time limits are stored as value/units pairs: the maximum loan time becomes
			// MaxAllowedLoanTime plus MaxAllowedLoanTimeUnits. The auto-scrap trigger period
			// follows the same pattern.
			this.Property(x => x.LoanTime.MaxAllowedTime.Value)
				.HasColumnName("MaxAllowedLoanTime");
			this.Property(x => x.LoanTime.MaxAllowedTime.Units)
				.HasColumnName("MaxAllowedLoanTimeUnits");
			this.Property(x => x.LoanTime.TimePeriodForTriggeringAutoScrap.Value)
				.HasColumnName("AutoScrapLoanTime");
			this.Property(x => x.LoanTime.TimePeriodForTriggeringAutoScrap.Units)
				.HasColumnName("AutoScrapLoanTimeUnits");

			this.Property(x => x.AlternativeItemId)
				.HasMaxLength(50);
			// This is a self-reference: an item may point at another Item as its alternative
			// through AlternativeItemInternalId. WithMany() takes no argument, so the target item
			// has no back collection.
			this.HasOptional(x => x.AlternativeItem).WithMany().HasForeignKey(x => x.AlternativeItemInternalId);

			this.Property(x => x.CategoryId)
				.HasMaxLength(50)
				.IsOptional();

			// Category is optional, so CategoryInternalId is nullable and an item can exist
			// without a category. The category reaches its items through Items.
			this.HasOptional(x => x.Category)
				.WithMany(y => y.Items).HasForeignKey(x => x.CategoryInternalId);

			// ShadowProperty for ValueAddedServices
			this.Ignore(x => x.ServiceListItems);
			this.Ignore(x => x.CalibrationListItems);
			this.Ignore(x => x.HasValueAddedServices);
			this.Ignore(x => x.ValueAddedServices);

			this.Property(x => x.CustomField1).HasMaxLength(400);

			this.Property(x => x.CustomField2).HasMaxLength(400);

			this.Property(x => x.CustomField3).HasMaxLength(400);

			this.Property(x => x.GLAccount)
				.HasMaxLength(50)
				.IsOptional();

			// DispenseUnit is the only unit column marked NOT NULL. The purchase unit and both
			// ratios keep the nullability of their CLR types.
			this.Property(x => x.Units.DispenseUnit).HasColumnName("DispenseUnit").IsRequired();
			this.Property(x => x.Units.PurchaseUnit).HasColumnName("PurchaseUnit");
			this.Property(x => x.Units.DispenseUnitRatio).HasColumnName("DispenseUnitRatio");
			this.Property(x => x.Units.PurchaseUnitRatio).HasColumnName("PurchaseUnitRatio");
			this.Property(x => x.StandardCost);
			this.Property(x => x.HasSpecialHandling);
			this.Property(x => x.HasReturnDuringPick);
			this.Property(x => x.HasLotNumbersTracking).IsRequired();

			this.ToTable("Item", "Stock");
		}
	}
}
