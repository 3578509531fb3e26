/*
 * Copies values from a loosely typed property dictionary, such as a deserialized ExpandoObject,
 * onto an existing Item. Only keys that are present are touched, so absent keys leave the item's
 * current values alone. MapFromCollection walks the top-level keys, then hands the nested
 * CustomFieldValues, ServiceCalibration and ValueAddedServices dictionaries to private helpers
 * that follow the same pattern. Every lookup goes through CheckPropertyExists and
 * GetPropertyValue, which scan keys by exact, case-sensitive match. Any exception raised along the
 * way, including the deliberate one for required keys holding null, is caught once in
 * MapFromCollection and becomes a false result with the message in error.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Extensions
{
    /// <summary>
    /// Holds no state; every member is static and works only on the Item and dictionaries passed
    /// in.
    /// </summary>
    public class ItemMapper
    {
        /// <summary>
        /// Returns true when every present key was applied, or false with the exception message in
        /// error. The item is not rolled back, so assignments made before the failing key remain on
        /// it.
        /// </summary>
        public static bool MapFromCollection(Item item, IDictionary<string, object> itemProperties, ref string error)
        {
            // One try block covers the whole mapping, including the nested helpers, so a failure
            // anywhere stops all later assignments.
            try
            {
                // Keys checked with the default includeNull let an explicit null through, so
                // {"Name": null} sets Name to null rather than being skipped.
                if (CheckPropertyExists(itemProperties, "Name"))
                {
                    item.Name = GetPropertyValue(itemProperties, "Name")?.ToString();
                }
                // Status, Type, Classification and the required booleans pass includeNull false,
                // so a present null throws. Enum.Parse also throws on unknown text, and both end
                // in the catch below. Absent keys are still optional.
                if (CheckPropertyExists(itemProperties, "Status", false))
                {
                    item.Status = (ItemStatus)Enum.Parse(typeof(ItemStatus), GetPropertyValue(itemProperties, "Status").ToString());
                }
                if (CheckPropertyExists(itemProperties, "Type", false))
                {
                    item.Type = (ItemType)Enum.Parse(typeof(ItemType), GetPropertyValue(itemProperties, "Type").ToString());
                }
                if (CheckPropertyExists(itemProperties, "Classification", false))
                {
                    item.Classification = (ItemClassification)Enum.Parse(typeof(ItemClassification), GetPropertyValue(itemProperties, "Classification").ToString());
                }
                if (CheckPropertyExists(itemProperties, "GtcClassification"))
                {
                    item.GtcClassification = GetPropertyValue(itemProperties, "GtcClassification")?.ToString();
                }
                if (CheckPropertyExists(itemProperties, "CategoryId"))
                {
                    item.CategoryId = GetPropertyValue(itemProperties, "CategoryId")?.ToString();
                }
                if (CheckPropertyExists(itemProperties, "ManufacturerId"))
                {
                    // ManufacturerItem, VendorItem, Units, UsageCost and their LeadTime and
                    // TimePeriod members are dereferenced without checks, so they must already
                    // exist on item. Otherwise the resulting NullReferenceException is caught and
                    // reported like any other failure.
                    item.ManufacturerItem.ManufacturerId = GetPropertyValue(itemProperties, "ManufacturerId")?.ToString();
                }
                if (CheckPropertyExists(itemProperties, "ManufacturerOrderCode"))
                {
                    item.ManufacturerItem.OrderCode = GetPropertyValue(itemProperties, "ManufacturerOrderCode")?.ToString();
                }
                if (CheckPropertyExists(itemProperties, "VendorId"))
                {
                    item.VendorItem.VendorId = GetPropertyValue(itemProperties, "VendorId")?.ToString();
                }
                if (CheckPropertyExists(itemProperties, "BarCode"))
                {
                    item.VendorItem.BarCode = GetPropertyValue(itemProperties, "BarCode")?.ToString();
                }
                if (CheckPropertyExists(itemProperties, "PricePerPiece"))
                {
                    // Numeric keys never throw: unparseable text or a null value becomes null, so
                    // "abc" or null gives PricePerPiece null. decimal.TryParse reads the text with
                    // the current culture, so the decimal separator follows that culture.
                    item.VendorItem.PricePerPiece = decimal.TryParse(GetPropertyValue(itemProperties, "PricePerPiece")?.ToString(), out decimal value) ? value : (decimal?)null;
                }
                if (CheckPropertyExists(itemProperties, "GrossPricePerPiece"))
                {
                    item.VendorItem.GrossPricePerPiece = decimal.TryParse(GetPropertyValue(itemProperties, "GrossPricePerPiece")?.ToString(), out decimal grossPrice) ? grossPrice : (decimal?)null;
                }
                if (CheckPropertyExists(itemProperties, "VendorOrderCode"))
                {
                    item.VendorItem.OrderCode = GetPropertyValue(itemProperties, "VendorOrderCode")?.ToString();
                }
                if (CheckPropertyExists(itemProperties, "PurchasePackageQuantity"))
                {
                    // int.TryParse rejects fractional text, so "12.0" maps to null, not 12.
                    item.VendorItem.PurchasePackageQuantity = int.TryParse(GetPropertyValue(itemProperties, "PurchasePackageQuantity")?.ToString(), out int pckQnt) ? pckQnt : (int?)null;
                }
                if (CheckPropertyExists(itemProperties, "LeadTimeUnits"))
                {
                    // Enum.TryParse here is case-sensitive and also accepts numeric text; anything
                    // else leaves Units null.
                    item.VendorItem.LeadTime.Units = Enum.TryParse(GetPropertyValue(itemProperties, "LeadTimeUnits")?.ToString(), out TimeUnits leadTime) ? leadTime : (TimeUnits?)null;
                }
                if (CheckPropertyExists(itemProperties, "LeadTimeValue"))
                {
                    item.VendorItem.LeadTime.Value = int.TryParse(GetPropertyValue(itemProperties, "LeadTimeValue")?.ToString(), out int leadTimeVal) ? leadTimeVal : (int?)null;
                }
                if (CheckPropertyExists(itemProperties, "DispenseUnit"))
                {
                    // Unlike most keys, unit fields fall back to a fixed default instead of null:
                    // unknown text gives UnitOfMeasure.Pieces.
                    item.Units.DispenseUnit = Enum.TryParse(GetPropertyValue(itemProperties, "DispenseUnit")?.ToString(), out UnitOfMeasure dispenseUnit) ? dispenseUnit : UnitOfMeasure.Pieces;
                }
                if (CheckPropertyExists(itemProperties, "PurchaseUnit"))
                {
                    item.Units.PurchaseUnit = Enum.TryParse(GetPropertyValue(itemProperties, "PurchaseUnit")?.ToString(), out UnitOfMeasure purchaseUnit) ? purchaseUnit : UnitOfMeasure.Pieces;
                }
                if (CheckPropertyExists(itemProperties, "DispenseUnitRatio"))
                {
                    // Ratios default to 1 when the value is missing or unparseable, so "x" gives
                    // DispenseUnitRatio 1.
                    item.Units.DispenseUnitRatio = int.TryParse(GetPropertyValue(itemProperties, "DispenseUnitRatio")?.ToString(), out int dispenseUnitRatio) ? dispenseUnitRatio : 1;
                }
                if (CheckPropertyExists(itemProperties, "PurchaseUnitRatio"))
                {
                    item.Units.PurchaseUnitRatio = int.TryParse(GetPropertyValue(itemProperties, "PurchaseUnitRatio")?.ToString(), out int purchaseUnitRatio) ? purchaseUnitRatio : 1;
                }
                if (CheckPropertyExists(itemProperties, "AlternativeItemId"))
                {
                    item.AlternativeItemId = GetPropertyValue(itemProperties, "AlternativeItemId")?.ToString();
                }
                if (CheckPropertyExists(itemProperties, "DispensePackageQuantity"))
                {
                    item.PackageQuantity = int.TryParse(GetPropertyValue(itemProperties, "DispensePackageQuantity")?.ToString(), out int packageQuantity) ? packageQuantity : (int?)null;
                }
                if (CheckPropertyExists(itemProperties, "IsQuoted", false))
                {
                    // bool.Parse accepts only "True" or "False", ignoring case and surrounding
                    // whitespace. "1" or "yes" throws FormatException and fails the whole mapping.
                    item.IsQuoted = bool.Parse(GetPropertyValue(itemProperties, "IsQuoted").ToString());
                }
                if (CheckPropertyExists(itemProperties, "IsSerialized", false))
                {
                    item.IsSerialized = bool.Parse(GetPropertyValue(itemProperties, "IsSerialized").ToString());
                }
                if (CheckPropertyExists(itemProperties, "IsAssembly", false))
                {
                    item.IsAssembly = bool.Parse(GetPropertyValue(itemProperties, "IsAssembly").ToString());
                }
                if (CheckPropertyExists(itemProperties, "CriticalLevel"))
                {
                    item.CriticalLevel = int.TryParse(GetPropertyValue(itemProperties, "CriticalLevel")?.ToString(), out int criticalLevel) ? criticalLevel : (int?)null;
                }
                if (CheckPropertyExists(itemProperties, "Cost"))
                {
                    item.UsageCost.Cost = decimal.TryParse(GetPropertyValue(itemProperties, "Cost")?.ToString(), out decimal cost) ? cost : (decimal?)null;
                }
                if (CheckPropertyExists(itemProperties, "UsageCostStructure"))
                {
                    item.UsageCost.Structure = Enum.TryParse(GetPropertyValue(itemProperties, "UsageCostStructure")?.ToString(), out UsageCostStructure usageStructure) ? usageStructure : (UsageCostStructure?)null;
                }
                if (CheckPropertyExists(itemProperties, "TimeSpecificationUnit"))
                {
                    item.UsageCost.TimePeriod.Units = Enum.TryParse(GetPropertyValue(itemProperties, "TimeSpecificationUnit")?.ToString(), out TimeUnits timeSpecUnit) ? timeSpecUnit : (TimeUnits?)null;
                }
                if (CheckPropertyExists(itemProperties, "TimeSpecificationValue"))
                {
                    item.UsageCost.TimePeriod.Value = int.TryParse(GetPropertyValue(itemProperties, "TimeSpecificationValue")?.ToString(), out int timeSpecVal) ? timeSpecVal : (int?)null;
                }
                if (CheckPropertyExists(itemProperties, "HasServiceOrCalibration", false))
                {
                    // This flag is applied before the ServiceCalibration block further down, which
                    // reads it.
                    item.HasServiceCalibration = bool.Parse(GetPropertyValue(itemProperties, "HasServiceOrCalibration").ToString());
                }
                if (CheckPropertyExists(itemProperties, "HasValueAddedServices", false))
                {
                    item.HasValueAddedServices = bool.Parse(GetPropertyValue(itemProperties, "HasValueAddedServices").ToString());
                }

                if (CheckPropertyExists(itemProperties, "HasSpecialHandling"))
                {
                    // Lenient counterpart to the required booleans above: null or unparseable text
                    // yields false instead of an error.
                    item.HasSpecialHandling = bool.TryParse(GetPropertyValue(itemProperties, "HasSpecialHandling")?.ToString(), out bool result) && result;
                }

                // Called even when the key is absent. GetPropertyValue then returns null, and the
                // helper only normalises the existing list. A present value that is not an
                // ExpandoObject throws InvalidCastException, which is caught below.
                MapCustomFieldsFromCollection(item, (ExpandoObject)GetPropertyValue(itemProperties, "CustomFieldValues"));

                // Reads the flag after mapping, so it may come from this dictionary or be left
                // over from the item. Nested calibration data is mapped only while it is true.
                if (item.HasServiceCalibration)
                {
                    if (item.ServiceCalibration == null)
                    {
                        item.ServiceCalibration = new ServiceCalibration();
                    }

                    // A present ServiceCalibration key must hold a non-null object; when the key
                    // is absent, the existing or freshly created instance is kept as is.
                    if (CheckPropertyExists(itemProperties, "ServiceCalibration", false))
                    {
                        MapCalibrationFromCollection(item, (ExpandoObject)GetPropertyValue(itemProperties, "ServiceCalibration"));
                    }
                }

                // Same pattern as calibration: ensure an instance exists, then overlay only the
                // supplied ValueAddedServices keys.
                if (item.HasValueAddedServices)
                {
                    if (item.ValueAddedServices == null)
                    {
                        item.ValueAddedServices = new ValueAddedServices();
                    }

                    if (CheckPropertyExists(itemProperties, "ValueAddedServices", false))
                    {
                        MapValueAddedServices(item, (ExpandoObject)GetPropertyValue(itemProperties, "ValueAddedServices"));
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Only the message survives; the exception type and stack are dropped, and the
                // caller decides from the false return.
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Merges custom field values into item.CustomFieldValues keyed by CustomFieldId. Matches
        /// are updated, unknown ids are appended, and entries missing from the dictionary are kept.
        /// </summary>
        private static void MapCustomFieldsFromCollection(Item item, IDictionary<string, object> fieldProperties)
        {
            if (item.CustomFieldValues == null)
            {
                item.CustomFieldValues = new List<ItemCustomFieldValue>();
            }

            // Every existing entry has its ComplexType.InternalId reset to 0 before merging, even
            // when no custom field data was supplied.
            foreach (var cf in item.CustomFieldValues)
            {
                ((ComplexType)cf).InternalId = 0;
            }

            // Null and empty dictionaries stop here, after the list was created and the
            // InternalIds reset.
            if (fieldProperties == null || !fieldProperties.Any())
            {
                return;
            }

            foreach (var fieldPair in fieldProperties)
            {
                // Matching is by exact, case-sensitive id; if the list holds duplicate ids, only
                // the first one is updated.
                var customField = item.CustomFieldValues.FirstOrDefault(x => x.CustomFieldId == fieldPair.Key);
                // DateTime values are wrapped in a DateTimeOffset and stored as GetDateValueText
                // output. Every other value is stored via ToString, and null stays null.
                var value = fieldPair.Value != null && fieldPair.Value is DateTime dateTimeValue
                    ? new DateTimeOffset(dateTimeValue).GetDateValueText()
                    : fieldPair.Value?.ToString();
                if (customField != null)
                {
                    // Assigns only when the text differs, so an unchanged value is not rewritten.
                    if (customField.Value != value)
                    {
                        customField.Value = value;
                    }
                }
                else
                {
                    // New ids become new entries, so {"Colour": "red"} with no existing Colour
                    // entry appends CustomFieldId "Colour" with Value "red".
                    item.CustomFieldValues.Add(new ItemCustomFieldValue { CustomFieldId = fieldPair.Key, Value = value });
                }
            }
        }

        /// <summary>
        /// Overlays ServiceCalibration from its nested dictionary. MapFromCollection has already
        /// ensured item.ServiceCalibration is non-null, but TimeAfterFirstUse, LeadTime,
        /// TimeInterval, TimePicked and ToolLife must also exist on it.
        /// </summary>
        private static void MapCalibrationFromCollection(Item item, IDictionary<string, object> itemProperties)
        {
            if (CheckPropertyExists(itemProperties, "Type"))
            {
                // Unknown or null type text falls back to ServiceType.Service rather than null.
                item.ServiceCalibration.Type = Enum.TryParse(GetPropertyValue(itemProperties, "Type")?.ToString(), out ServiceType serviceCalType) ? serviceCalType : ServiceType.Service;
            }
            if (CheckPropertyExists(itemProperties, "ServiceVendorId"))
            {
                item.ServiceCalibration.ServiceVendorId = GetPropertyValue(itemProperties, "ServiceVendorId")?.ToString();
            }
            if (CheckPropertyExists(itemProperties, "ServiceCode"))
            {
                item.ServiceCalibration.Code = GetPropertyValue(itemProperties, "ServiceCode")?.ToString();
            }
            if (CheckPropertyExists(itemProperties, "ServicePrice"))
            {
                item.ServiceCalibration.Price = decimal.TryParse(GetPropertyValue(itemProperties, "ServicePrice")?.ToString(), out decimal serviceCalPrice) ? serviceCalPrice : (decimal?)null;
            }
            if (CheckPropertyExists(itemProperties, "TimeAfterFirstUseUnit"))
            {
                item.ServiceCalibration.TimeAfterFirstUse.Units = Enum.TryParse(GetPropertyValue(itemProperties, "TimeAfterFirstUseUnit")?.ToString(), out TimeUnits timeAftFirstUsUnits) ? timeAftFirstUsUnits : (TimeUnits?)null;
            }
            if (CheckPropertyExists(itemProperties, "TimeAfterFirstUseValue"))
            {
                item.ServiceCalibration.TimeAfterFirstUse.Value = int.TryParse(GetPropertyValue(itemProperties, "TimeAfterFirstUseValue")?.ToString(), out int timeAftFirstUsVal) ? timeAftFirstUsVal : (int?)null;
            }
            if (CheckPropertyExists(itemProperties, "LeadTimeUnit"))
            {
                item.ServiceCalibration.LeadTime.Units = Enum.TryParse(GetPropertyValue(itemProperties, "LeadTimeUnit")?.ToString(), out TimeUnits leadTimeUnit) ? leadTimeUnit : (TimeUnits?)null;
            }
            // This LeadTimeValue is read from the calibration dictionary and is separate from the
            // item-level LeadTimeValue key.
            if (CheckPropertyExists(itemProperties, "LeadTimeValue"))
            {
                item.ServiceCalibration.LeadTime.Value = int.TryParse(GetPropertyValue(itemProperties, "LeadTimeValue")?.ToString(), out int leadTimeValue) ? leadTimeValue : (int?)null;
            }
            // Nested time objects must be non-null when present. Inside them, Hours, Days and
            // Weeks are each optional and parsed to int or null independently.
            if (CheckPropertyExists(itemProperties, "TimeInterval", false))
            {
                // The cast requires the nested object to be an ExpandoObject; any other type
                // throws InvalidCastException, ending in the caller's catch.
                var timeIntervalProperties = (ExpandoObject)GetPropertyValue(itemProperties, "TimeInterval");
                if (CheckPropertyExists(timeIntervalProperties, "Hours"))
                {
                    item.ServiceCalibration.TimeInterval.Hours = int.TryParse(GetPropertyValue(timeIntervalProperties, "Hours")?.ToString(), out int timeIntHours) ? timeIntHours : (int?)null;
                }
                if (CheckPropertyExists(timeIntervalProperties, "Days"))
                {
                    item.ServiceCalibration.TimeInterval.Days = int.TryParse(GetPropertyValue(timeIntervalProperties, "Days")?.ToString(), out int timeIntDays) ? timeIntDays : (int?)null;
                }
                if (CheckPropertyExists(timeIntervalProperties, "Weeks"))
                {
                    item.ServiceCalibration.TimeInterval.Weeks = int.TryParse(GetPropertyValue(timeIntervalProperties, "Weeks")?.ToString(), out int timeIntWks) ? timeIntWks : (int?)null;
                }
            }
            if (CheckPropertyExists(itemProperties, "NumberOfTimesUsed"))
            {
                item.ServiceCalibration.NumberOfTimesUsed = int.TryParse(GetPropertyValue(itemProperties, "NumberOfTimesUsed")?.ToString(), out int numbOfTimesUse) ? numbOfTimesUse : (int?)null;
            }
            if (CheckPropertyExists(itemProperties, "TimePicked", false))
            {
                var timePickedProperties = (ExpandoObject)GetPropertyValue(itemProperties, "TimePicked");
                if (CheckPropertyExists(timePickedProperties, "Hours"))
                {
                    item.ServiceCalibration.TimePicked.Hours = int.TryParse(GetPropertyValue(timePickedProperties, "Hours")?.ToString(), out int timePickedHours) ? timePickedHours : (int?)null;
                }
                if (CheckPropertyExists(timePickedProperties, "Days"))
                {
                    item.ServiceCalibration.TimePicked.Days = int.TryParse(GetPropertyValue(timePickedProperties, "Days")?.ToString(), out int timePickedDays) ? timePickedDays : (int?)null;
                }
                if (CheckPropertyExists(timePickedProperties, "Weeks"))
                {
                    item.ServiceCalibration.TimePicked.Weeks = int.TryParse(GetPropertyValue(timePickedProperties, "Weeks")?.ToString(), out int timePickedWks) ? timePickedWks : (int?)null;
                }
            }
            if (CheckPropertyExists(itemProperties, "MinQuantityForService"))
            {
                item.ServiceCalibration.MinQuantityForService = int.TryParse(GetPropertyValue(itemProperties, "MinQuantityForService")?.ToString(), out int minQtyService) ? minQtyService : (int?)null;
            }
            // ToolLife follows the same nested pattern, with Unit parsed as a ToolLifeUnit enum.
            if (CheckPropertyExists(itemProperties, "ToolLife", false))
            {
                var toolLifeProperties = (ExpandoObject)GetPropertyValue(itemProperties, "ToolLife");
                if (CheckPropertyExists(toolLifeProperties, "Value"))
                {
                    item.ServiceCalibration.ToolLife.Value = int.TryParse(GetPropertyValue(toolLifeProperties, "Value")?.ToString(), out int tooLifeUnits) ? tooLifeUnits : (int?)null;
                }
                if (CheckPropertyExists(toolLifeProperties, "Unit"))
                {
                    item.ServiceCalibration.ToolLife.Unit = Enum.TryParse(GetPropertyValue(toolLifeProperties, "Unit")?.ToString(), out ToolLifeUnit toolLifeUnit) ? toolLifeUnit : (ToolLifeUnit?)null;
                }
            }
        }

        /// <summary>
        /// Copies whichever of the three string keys are present onto item.ValueAddedServices,
        /// which the caller has already created.
        /// </summary>
        private static void MapValueAddedServices(Item item, IDictionary<string, object> itemProperties)
        {
            if (CheckPropertyExists(itemProperties, "Code"))
            {
                item.ValueAddedServices.Code = GetPropertyValue(itemProperties, "Code")?.ToString();
            }
            if (CheckPropertyExists(itemProperties, "TypeCode"))
            {
                item.ValueAddedServices.TypeCode = GetPropertyValue(itemProperties, "TypeCode")?.ToString();
            }
            if (CheckPropertyExists(itemProperties, "Content"))
            {
                item.ValueAddedServices.Content = GetPropertyValue(itemProperties, "Content")?.ToString();
            }
        }

        /// <summary>
        /// Returns false for a missing key and true for a present one; with includeNull false, a
        /// present key whose value is null throws instead. Example: {"Status": null} with
        /// includeNull false raises "Property 'Status' is required and cannot be null."
        /// </summary>
        private static bool CheckPropertyExists(IDictionary<string, object> expando, string propertyName, bool includeNull = true)
        {
            // Linear scan over the pairs with ordinal string equality, so "name" does not match
            // "Name".
            if (!expando.Any(x => x.Key == propertyName))
            {
                return false;
            }
            else if (GetPropertyValue(expando, propertyName) == null && !includeNull)
            {
                throw new NullReferenceException($"Property '{propertyName}' is required and cannot be null.");
            }

            return true;
        }

        private static object GetPropertyValue(IDictionary<string, object> expando, string propertyName)
        {
            // FirstOrDefault on KeyValuePair yields a default pair for a missing key, and its
            // Value is null. A missing key and an explicit null therefore look alike here, so
            // callers use CheckPropertyExists to tell them apart.
            return expando.FirstOrDefault(x => x.Key == propertyName).Value;
        }
    }
}
