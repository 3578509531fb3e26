/*
 * Helper types nested in the partial DailyUseItemService that turn item-location assignments into
 * suggested places to return or restock an item. The candidate classes hold one flattened row per
 * location, and their nullable quantity means no limit when it is null. Each selection class holds
 * one request's state: locale, remaining quantity, lot number, legacy custom field names and a
 * barcode lookup by item id. They supply filters, a translation lookup, a step that uses up the
 * shared quantity, and converters to output views. OpenStorageAggregation folds every open-storage
 * return view into the first one it sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        /// <summary>
        /// One possible return location for an item, with item, vendor, manufacturer, location and
        /// storage device data copied into a flat row so ReturnLocationSelection can build the
        /// output view without going back to the assignment.
        /// </summary>
        private sealed class ReturnLocationCandidate
        {
            public string ItemId { get; set; }
            public Item Item { get; set; }
            public VendorItem VendorItem { get; set; }
            public ManufacturerItem ManufacturerItem { get; set; }
            public string LocationId { get; set; }
            public string LocationName { get; set; }
            public string Description { get; set; }
            public Dimension LocationPosition { get; set; }
            public Dimension LocationDimension { get; set; }
            public LocationAssignmentRule Rule { get; set; }
            public string StorageModuleName { get; set; }
            public string StorageDeviceId { get; set; }
            public string StorageDeviceName { get; set; }
            public bool IsOpenStorageDevice { get; set; }
            public bool IsCoilStorageDevice { get; set; }
            public bool IsControlledStorageModule { get; set; }
            public string StorageDeviceManufacturer { get; set; }
            public int StorageModuleOrder { get; set; }
            public Lookups.StorageDeviceCapability Capabilities { get; set; }
            /// <summary>
            /// Null means no limit; TakeReturnQuantity and ToReturnView both read null as
            /// int.MaxValue.
            /// </summary>
            public int? ReturnQuantity { get; set; }
        }

        /// <summary>
        /// One possible restock location, built by ItemActionLocationSelection.ToCandidate, where
        /// Quantity is the free capacity left at that location.
        /// </summary>
        private sealed class RestockLocationCandidate
        {
            public string ItemActionListId { get; set; }
            public string ItemId { get; set; }
            public Item Item { get; set; }
            public VendorItem VendorItem { get; set; }
            public ManufacturerItem ManufacturerItem { get; set; }
            public string LocationId { get; set; }
            public string Description { get; set; }
            public LocationAssignmentRule Rule { get; set; }
            public ICollection<string> SerialNumbers { get; set; }
            public int? Quantity { get; set; }
        }

        private sealed partial class ReturnLocationSelection
        {
            public string locale;
            /// <summary>
            /// Quantity still to be placed. It is shared by every candidate of one request and
            /// drops by each candidate's share, so it can go negative.
            /// </summary>
            public int quantity;
            public string lotNumber;
            public string[] legacyCustomFields;
            public ILookup<string, string> itemBarCodes;

            /// <summary>
            /// Looks for the entry whose culture code equals locale, then the "Default" entry, and
            /// returns null if neither exists. Unlike the other selection classes, it does not
            /// guard against a null Translations collection.
            /// </summary>
            internal ItemTranslation FindTranslation(ItemLocationAssignmentView assignment)
            {
                return assignment.Item.Translations.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                    ?? assignment.Item.Translations.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default");
            }

            /// <summary>
            /// Subtracts the candidate's return quantity from the shared remainder and returns
            /// whether the remainder was positive before the subtraction. Example: with 10 left and
            /// candidates of 4, 8 and 5, the results are true (6 left), true (-2 left) and false. A
            /// caller can stop at the first candidate that is not needed.
            /// </summary>
            internal bool TakeReturnQuantity(ReturnLocationCandidate view)
            {
                return (quantity -= view.ReturnQuantity.GetValueOrDefault(int.MaxValue)) + view.ReturnQuantity.GetValueOrDefault(int.MaxValue) > 0;
            }

            /// <summary>
            /// Must run right after TakeReturnQuantity for the same candidate, because Quantity
            /// reads the shared remainder. If the remainder is negative, only the part still needed
            /// is assigned. In the 4, 8 example, the second view gets 8 + (-2) = 6. Otherwise the
            /// view gets the full return quantity, or int.MaxValue when it is null. BarCode falls
            /// back to the item's first barcode in the lookup, which gives null for an item with no
            /// entries.
            /// </summary>
            internal ItemLocationForReturnView ToReturnView(ReturnLocationCandidate view)
            {
                return new ItemLocationForReturnView()
                {
                    ItemId = view.ItemId,
                    ItemExternalId = view.Item.ExternalId,
                    ItemName = view.Item.Name,
                    IsSerialized = view.Item.IsSerialized,
                    IsAssembly = view.Item.IsAssembly,
                    ItemType = view.Item.Type,
                    OwnCategory = view.Item.Category?.Name,
                    PackageQuantity = view.Item.PackageQuantity ?? 1,
                    CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.Item.CustomField1, view.Item.CustomField2, view.Item.CustomField3),
                    Vendor = view.VendorItem?.VendorName,
                    Manufacturer = view.ManufacturerItem?.ManufacturerName,
                    OrderCode = view.VendorItem?.OrderCode,
                    ServiceCode = view.Item.HasServiceCalibration ? view.Item.ServiceCalibration.Code : null,
                    BarCode = view.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),
                    LocationId = view.LocationId,
                    LocationName = view.LocationName,
                    LocationPosition = view.LocationPosition,
                    LocationDimension = view.LocationDimension,
                    StorageModuleName = view.StorageModuleName,
                    StorageDeviceId = view.StorageDeviceId,
                    StorageDeviceName = view.StorageDeviceName,
                    StorageDeviceManufacturer = view.StorageDeviceManufacturer,
                    IsOpenStorageDevice = view.IsOpenStorageDevice,
                    IsCoilStorageDevice = view.IsCoilStorageDevice,
                    IsControlledStorageModule = view.IsControlledStorageModule,
                    StorageModuleOrder = view.StorageModuleOrder,
                    Capabilities = (long)view.Capabilities,
                    Quantity = quantity < 0 ? view.ReturnQuantity.GetValueOrDefault(int.MaxValue) + quantity : view.ReturnQuantity.GetValueOrDefault(int.MaxValue),
                    Description = view.Description,
                    LocationRule = view.Rule,
                    HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                    LotNumber = lotNumber
                };
            }
        }

        /// <summary>
        /// Holds the first open-storage view seen so that later open-storage views can be added
        /// into it.
        /// </summary>
        private sealed class OpenStorageAggregation
        {
            public ItemLocationForReturnView openStorageView;

            /// <summary>
            /// Views not on an open storage device pass through unchanged. Every view is returned,
            /// including merged ones, and the first open-storage view is the same object as
            /// openStorageView, so later merges change a view that was already returned.
            /// </summary>
            internal ItemLocationForReturnView Merge(ItemLocationForReturnView x)
            {
                // The first open-storage view becomes the aggregate. Its location fields are
                // cleared because it now stands for several locations, and it gets a new handling
                // group id.
                if (openStorageView == null && x.IsOpenStorageDevice)
                {
                    x.LocationId = null;
                    x.LocationName = null;
                    x.LocationDimension = null;
                    x.LocationPosition = null;
                    x.Source.HandlingGroupId = Guid.NewGuid().ToString();
                    openStorageView = x;
                }
                else if (x.IsOpenStorageDevice)
                {
                    // Adds the quantities and appends the pick lists in arrival order.
                    openStorageView.Quantity = openStorageView.Quantity + x.Quantity;
                    openStorageView.Source.Picks = openStorageView.Source.Picks.Concat(x.Source.Picks).ToArray();

                    // Union removes duplicate serial numbers and treats a null list as empty.
                    var serialNumbers = (openStorageView.SerialNumbers ?? Array.Empty<string>()).Union(x.SerialNumbers ?? Array.Empty<string>()).ToArray();

                    // Writes serial numbers only when some exist, so an aggregate that had null
                    // keeps null instead of an empty array.
                    if (serialNumbers.Any())
                    {
                        openStorageView.SerialNumbers = serialNumbers;
                    }
                }

                // The input view is returned in every case.
                return x;
            }
        }

        /// <summary>
        /// State and steps for placing one item action's quantity into locations on one device.
        /// </summary>
        private sealed class ItemActionLocationSelection
        {
            public ItemRestockQuantity itemAction;
            public string deviceId;
            /// <summary>
            /// Current quantity per location id. GetItemLocationQuantity throws
            /// KeyNotFoundException for a location id that is not in this map.
            /// </summary>
            public Dictionary<string, int> locationQuantity;
            public IEnumerable<ItemAvailableQuantity> takenLocationViews;
            public LocationAssignmentRule? rule;
            public string locale;
            public int quantity;
            public string[] legacyCustomFields;
            public ILookup<string, string> itemBarCodes;
            /// <summary>
            /// Only its length is used, as AssignmentsCount on every output view.
            /// </summary>
            public ItemLocationAssignmentView[] locationAssignments;

            /// <summary>
            /// Compares the assignment's storage device id with deviceId by ordinary string
            /// equality.
            /// </summary>
            internal bool IsOnDevice(ItemLocationAssignmentView assignment)
            {
                return assignment.Location.StorageDevice.DeviceId == deviceId;
            }

            internal int GetItemLocationQuantity(ItemLocationAssignmentView assignment)
            {
                return locationQuantity[assignment.LocationId];
            }

            internal bool IsActionItem(ItemLocationAssignmentView assignment)
            {
                return assignment.ItemId == itemAction.ItemId;
            }

            /// <summary>
            /// The lot number check is done entirely by LotNumberFilterHelper, using the action's
            /// lot number and the views already taken.
            /// </summary>
            internal bool IsLocationValid(ItemLocationAssignmentView assignment, Lookups.DeviceType storageDeviceType)
            {
                return LotNumberFilterHelper.IsLocationValid(itemAction.LotNumber, assignment, storageDeviceType, takenLocationViews);
            }

            /// <summary>
            /// Since a candidate's Rule is copied from assignment.Rule, that rule is not nullable,
            /// so a null rule matches no assignment here, unlike
            /// RestockLocationSelection.MatchesRule.
            /// </summary>
            internal bool MatchesRule(ItemLocationAssignmentView assignment)
            {
                return assignment.Rule == rule;
            }

            internal ItemTranslation FindTranslation(ItemLocationAssignmentView assignment)
            {
                return assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                    ?? assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default");
            }

            /// <summary>
            /// Works out the free capacity at the location: the maximum minus the current quantity.
            /// </summary>
            internal RestockLocationCandidate ToCandidate(
                ItemLocationAssignmentView assignment,
                Lookups.DeviceType storageDeviceType,
                int packageQuantity,
                int itemLocationQuantity,
                ItemTranslation translation)
            {
                int? availableQuantity;
                // Outside vending machines, a missing maximum counts as int.MaxValue, so the
                // capacity is effectively unlimited.
                if (storageDeviceType != Lookups.DeviceType.VendingMachine)
                {
                    availableQuantity = assignment.MaxQuantity.GetValueOrDefault(int.MaxValue) - itemLocationQuantity;
                }
                else
                {
                    // Vending machines take whole packages only, so capacity is rounded down to a
                    // multiple of packageQuantity. Example: max 25, current 3, package 5 gives 22
                    // / 5 * 5 = 20. A null maximum leaves the result null. packageQuantity must be
                    // non-zero when a maximum is set.
                    availableQuantity = (assignment.MaxQuantity - itemLocationQuantity) / packageQuantity * packageQuantity;
                }

                return new RestockLocationCandidate()
                {
                    ItemActionListId = itemAction.ItemActionListId,
                    ItemId = assignment.ItemId,
                    Item = assignment.Item,
                    VendorItem = assignment.Item.VendorItem,
                    ManufacturerItem = assignment.Item.ManufacturerItem,
                    LocationId = assignment.LocationId,
                    Description = translation?.TranslationEntry.Translation,
                    Rule = assignment.Rule,
                    SerialNumbers = itemAction.SerialNumbers,
                    Quantity = availableQuantity
                };
            }

            /// <summary>
            /// Same update-and-test as TakeReturnQuantity: it reduces the shared remainder and
            /// returns whether it was positive before, with a null Quantity counting as
            /// int.MaxValue.
            /// </summary>
            internal bool TakeQuantity(RestockLocationCandidate view)
            {
                return (quantity -= view.Quantity.GetValueOrDefault(int.MaxValue)) + view.Quantity.GetValueOrDefault(int.MaxValue) > 0;
            }

            /// <summary>
            /// Quantity is the whole requested action quantity, not this location's share.
            /// AvailableQuantity reads a null capacity as 0, whereas TakeQuantity reads it as
            /// int.MaxValue.
            /// </summary>
            internal ItemAvailableQuantity ToAvailableQuantity(RestockLocationCandidate view)
            {
                return new ItemAvailableQuantity()
                {
                    Id = view.ItemId,
                    ItemExternalId = view.Item.ExternalId,
                    ItemName = view.Item.Name,
                    Description = view.Description,
                    OwnCategory = view.Item.Category?.Name,
                    ItemType = view.Item.Type,
                    CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.Item.CustomField1, view.Item.CustomField2, view.Item.CustomField3),
                    PackageQuantity = view.Item.PackageQuantity ?? 1,
                    Vendor = view.VendorItem?.VendorName,
                    Manufacturer = view.ManufacturerItem?.ManufacturerName,
                    OrderCode = view.VendorItem?.OrderCode,
                    ServiceCode = view.Item.HasServiceCalibration ? view.Item.ServiceCalibration.Code : null,
                    BarCode = view.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),
                    IsSerialized = view.Item.IsSerialized,
                    IsAssembly = view.Item.IsAssembly,
                    Rule = view.Rule,
                    SerialNumbers = view.SerialNumbers,
                    Quantity = itemAction.Quantity,
                    AvailableQuantity = view.Quantity.GetValueOrDefault(),
                    UnitOfMeasure = view.Item.Units?.DispenseUnit,
                    LocationId = view.LocationId,
                    HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                    HasSpecialHandling = view.Item.HasSpecialHandling,
                    LotNumber = itemAction.LotNumber,
                    AssignmentsCount = locationAssignments.Length
                };
            }
        }

        private sealed partial class RestockLocationSelection
        {
            /// <summary>
            /// The restock request; its item id, rule and lot number drive the filters below.
            /// </summary>
            public ItemRestockQuantity itemRestockView;
            public string deviceId;
            /// <summary>
            /// Current quantity per location id; a missing location id throws KeyNotFoundException.
            /// </summary>
            public Dictionary<string, int> locationQuantity;
            public IEnumerable<ItemLocationForRestockView> takenLocationViews;
            public string locale;
            public int quantity;
            public string[] legacyCustomFields;
            public ILookup<string, string> itemBarCodes;

            internal bool IsRestockItem(ItemLocationAssignmentView assignment)
            {
                return assignment.ItemId == itemRestockView.ItemId;
            }

            internal bool IsOnDevice(ItemLocationAssignmentView assignment)
            {
                return assignment.Location.StorageDevice.DeviceId == deviceId;
            }

            internal int GetItemLocationQuantity(ItemLocationAssignmentView assignment)
            {
                return locationQuantity[assignment.LocationId];
            }

            /// <summary>
            /// A request with no rule matches only Unrestricted assignments. Otherwise the rules
            /// must be equal.
            /// </summary>
            internal bool MatchesRule(ItemLocationAssignmentView assignment)
            {
                if (itemRestockView.Rule == null && assignment.Rule == LocationAssignmentRule.Unrestricted)
                {
                    return true;
                }

                return assignment.Rule == itemRestockView.Rule;
            }

            internal bool IsLocationValid(ItemLocationAssignmentView assignment, Lookups.DeviceType storageDeviceType)
            {
                return LotNumberFilterHelper.IsLocationValid(itemRestockView.LotNumber, assignment, storageDeviceType, takenLocationViews);
            }

            /// <summary>
            /// Looks for locale first, then "Default". A null Translations collection gives null
            /// instead of throwing.
            /// </summary>
            internal ItemTranslation FindTranslation(ItemLocationAssignmentView assignment)
            {
                return assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                    ?? assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default");
            }
        }
    }
}
