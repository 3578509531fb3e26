/*
 * Configures Item for the SynchronizationEntityConfiguration base, doing all of its work in the
 * constructor. It passes the storage service, the validator and the type name "Item" to the base.
 * It then registers property selectors with HasProperty, many of which reach several levels into
 * nested objects. A few registrations are chained with IsRequired or AddedFromVersion, and a
 * separate block names the intermediate objects with HasRequiredNestedProperty. Changing which
 * Item data the base knows about means adding or removing a selector here.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// The generic argument binds every selector lambda below to Item, so each path is checked
    /// against Item's members at compile time rather than given as a string.
    /// </summary>
    public class ItemEntityConfiguration : SynchronizationEntityConfiguration<Item>
    {
        /// <summary>
        /// Both dependencies go straight to the base. typeof(Item).Name yields the plain name
        /// "Item", without namespace, so renaming the Item class changes the string the base
        /// receives.
        /// </summary>
        public ItemEntityConfiguration(IDataTransferStorage<Item> service, IEntityValidationService<Item> validator)
            : base(service, validator, typeof(Item).Name)
        {
            // ExternalId is the only property in this class chained with IsRequired; every other
            // registration here is left without that call.
            HasProperty(x => x.ExternalId).IsRequired();
            HasProperty(x => x.Name);
            HasProperty(x => x.Type);
            HasProperty(x => x.Status);
            HasProperty(x => x.Classification);
            HasProperty(x => x.CategoryId);
            HasProperty(x => x.CatalogId);
            HasProperty(x => x.Source);
            HasProperty(x => x.CategoryInternalId);
            HasProperty(x => x.GtcClassification);
            HasProperty(x => x.PackageQuantity);
            HasProperty(x => x.IsQuoted);
            HasProperty(x => x.IsSerialized);
            HasProperty(x => x.AlternativeItemId);
            HasProperty(x => x.AlternativeItemInternalId);
            // Selectors may walk into nested objects: this path and the others under VendorItem
            // reach members of VendorItem, whose own presence is declared further down with
            // HasRequiredNestedProperty.
            HasProperty(x => x.VendorItem.BarCode);
            HasProperty(x => x.VendorItem.VendorId);
            HasProperty(x => x.VendorItem.OrderCode);
            HasProperty(x => x.VendorItem.PricePerPiece);
            // AddedFromVersion takes a System.Version parsed from four dot-separated parts, here
            // Major 1, Minor 43, Build 0, Revision 5904. Registrations without this call carry no
            // version marker from this class.
            HasProperty(x => x.VendorItem.GrossPricePerPiece).AddedFromVersion(new Version("1.43.0.5904"));
            HasProperty(x => x.VendorItem.PurchasePackageQuantity);
            HasProperty(x => x.VendorItem.PackageDimension.X);
            HasProperty(x => x.VendorItem.PackageDimension.Y);
            HasProperty(x => x.VendorItem.PackageDimension.Z);
            HasProperty(x => x.VendorItem.LeadTime.Units);
            HasProperty(x => x.VendorItem.LeadTime.Value);
            HasProperty(x => x.ManufacturerItem.ManufacturerId);
            HasProperty(x => x.ManufacturerItem.OrderCode);
            
            // HasServiceCalibration is registered as a flat flag beside the ServiceCalibration
            // paths that follow, which also cover that object's own Id, InternalId, creation and
            // modification fields and Version.
            HasProperty(x => x.HasServiceCalibration);
            HasProperty(x => x.ServiceCalibration.Id);
            HasProperty(x => x.ServiceCalibration.InternalId);
            HasProperty(x => x.ServiceCalibration.IsDeleted);
            HasProperty(x => x.ServiceCalibration.CreatedOn);
            HasProperty(x => x.ServiceCalibration.CreatedBy);
            HasProperty(x => x.ServiceCalibration.CustomerId);
            HasProperty(x => x.ServiceCalibration.LastModified);
            HasProperty(x => x.ServiceCalibration.ModifiedBy);
            HasProperty(x => x.ServiceCalibration.Version);
            HasProperty(x => x.ServiceCalibration.Type);
            HasProperty(x => x.ServiceCalibration.ServiceVendorId);
            HasProperty(x => x.ServiceCalibration.TimeInterval.Hours);
            HasProperty(x => x.ServiceCalibration.TimeInterval.Days);
            HasProperty(x => x.ServiceCalibration.TimeInterval.Weeks);
            HasProperty(x => x.ServiceCalibration.TimeAfterFirstUse.Value);
            HasProperty(x => x.ServiceCalibration.TimeAfterFirstUse.Units);
            HasProperty(x => x.ServiceCalibration.LeadTime.Value);
            HasProperty(x => x.ServiceCalibration.LeadTime.Units);
            HasProperty(x => x.ServiceCalibration.NumberOfTimesUsed);
            HasProperty(x => x.ServiceCalibration.TimePicked.Hours);
            HasProperty(x => x.ServiceCalibration.TimePicked.Days);
            HasProperty(x => x.ServiceCalibration.TimePicked.Weeks);
            HasProperty(x => x.ServiceCalibration.Code);
            HasProperty(x => x.ServiceCalibration.Price);
            HasProperty(x => x.ServiceCalibration.MinQuantityForService);
            // ToolLife.Value and ToolLife.Unit share the same marker, 1.46.0.4312, so the two are
            // tagged as one addition.
            HasProperty(x => x.ServiceCalibration.ToolLife.Value).AddedFromVersion(new Version("1.46.0.4312"));
            HasProperty(x => x.ServiceCalibration.ToolLife.Unit).AddedFromVersion(new Version("1.46.0.4312"));
            HasProperty(x => x.ServiceCalibration.RestockFromServiceAs);
            
            HasProperty(x => x.CriticalLevel);
            HasProperty(x => x.UsageCost.Structure);
            HasProperty(x => x.UsageCost.TimePeriod.Units);
            HasProperty(x => x.UsageCost.TimePeriod.Value);
            HasProperty(x => x.UsageCost.Cost);
            HasProperty(x => x.HasLoanTime).AddedFromVersion(new Version("1.44.0.719"));
            HasProperty(x => x.LoanTime.MaxAllowedTime.Units);
            HasProperty(x => x.LoanTime.MaxAllowedTime.Value);
            HasProperty(x => x.LoanTime.TimePeriodForTriggeringAutoScrap.Units);
            HasProperty(x => x.LoanTime.TimePeriodForTriggeringAutoScrap.Value);
            
            // HasRequiredNestedProperty names an intermediate object rather than a leaf value.
            // This block lists ServiceCalibration and each of its child objects whose members are
            // registered above, ToolLife included.
            HasRequiredNestedProperty(x => x.ServiceCalibration);
            HasRequiredNestedProperty(x => x.ServiceCalibration.TimeAfterFirstUse);
            HasRequiredNestedProperty(x => x.ServiceCalibration.LeadTime);
            HasRequiredNestedProperty(x => x.ServiceCalibration.TimePicked);
            HasRequiredNestedProperty(x => x.ServiceCalibration.TimeInterval);
            HasRequiredNestedProperty(x => x.ServiceCalibration.ToolLife);
            
            // Same pattern for VendorItem, ManufacturerItem, UsageCost and LoanTime: each parent
            // object and, where paths go one level deeper, its child (PackageDimension, LeadTime,
            // TimePeriod, MaxAllowedTime, TimePeriodForTriggeringAutoScrap).
            HasRequiredNestedProperty(x => x.VendorItem);
            HasRequiredNestedProperty(x => x.VendorItem.PackageDimension);
            HasRequiredNestedProperty(x => x.VendorItem.LeadTime);
            HasRequiredNestedProperty(x => x.ManufacturerItem);
            HasRequiredNestedProperty(x => x.UsageCost);
            HasRequiredNestedProperty(x => x.UsageCost.TimePeriod);
            HasRequiredNestedProperty(x => x.LoanTime);
            HasRequiredNestedProperty(x => x.LoanTime.MaxAllowedTime);
            HasRequiredNestedProperty(x => x.LoanTime.TimePeriodForTriggeringAutoScrap);

            HasProperty(x => x.Units.DispenseUnit);
            HasProperty(x => x.Units.DispenseUnitRatio);
            HasProperty(x => x.Units.PurchaseUnit);
            HasProperty(x => x.Units.PurchaseUnitRatio);

            HasProperty(x => x.CustomField1);
            HasProperty(x => x.CustomField2);
            HasProperty(x => x.CustomField3);
            HasProperty(x => x.StandardCost);

            HasProperty(x => x.HasSpecialHandling);
            HasProperty(x => x.HasReturnDuringPick);
            HasProperty(x => x.HasLotNumbersTracking);

            HasProperty(x => x.IsAssembly);
            HasProperty(x => x.GLAccount).AddedFromVersion(new Version("1.41.0.6307"));
        }
    }
}
