/*
 * Lists an item's location assignments on a device, builds an ordered list of locations for an
 * inventory adjustment, and applies the counted quantities back to stock. Add loads assignments,
 * device assignments, settings, custom fields and vendors once, then walks each adjusted entity.
 * Serialized items are handled per serial instance: instances are moved between locations or
 * unassigned, with a withdraw and/or placement event for each serial. Other items get one withdraw
 * or placement event for the difference, or a withdraw-and-place pair when the lot changes. Every
 * changed entity ends in UpdateQuantity, which stores the new quantity and may raise MaxQuantity
 * on all assignments sharing that location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
  /// <summary>
  /// Holds only injected collaborators and keeps no per-call state, so each public call loads what
  /// it needs afresh.
  /// </summary>
  public class QuantitiesService : IQuantitiesService
  {
    private readonly IDailyUseItemLocationQuantityService _quantityService;
    private readonly IItemLocationIteratorService _locationIteratorService;
    private readonly IDailyUseItemLocationAssignmentService _locationAssignmentService;
    private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;
    private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
    private readonly IDailyUseCodeEntityRepository _codeEntityRepository;
    private readonly IVendorSettingsRepository _vendorSettingsRepository;
    private readonly ISettingsViewRepository _settings;
    private readonly IPlacementEventService _placementEventService;
    private readonly IWithdrawEventService _withdrawEventService;
    private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
    private readonly ObjectCopier _copier;

    public QuantitiesService(IItemLocationIteratorService locationIteratorService,
      IDailyUseItemLocationQuantityService quantityService,
      IDailyUseItemLocationAssignmentService itemLocationAssignmentService,
      IDailyUseItemDeviceAssignmentService deviceAssignmentService,
      IDailyUseSerializedItemInstanceService serializedItemInstanceService,
      IDailyUseCodeEntityRepository codeEntityRepository,
      IVendorSettingsRepository vendorSettingsRepository,
      IPlacementEventService placementEventService,
      IWithdrawEventService withdrawEventService,
      IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
      ISettingsViewRepository settings,
      ObjectCopier copier)
    {
      _locationIteratorService = locationIteratorService;
      _quantityService = quantityService;
      _locationAssignmentService = itemLocationAssignmentService;
      _deviceAssignmentService = deviceAssignmentService;
      _serializedItemInstanceService = serializedItemInstanceService;
      _codeEntityRepository = codeEntityRepository;
      _vendorSettingsRepository = vendorSettingsRepository;
      _placementEventService = placementEventService;
      _withdrawEventService = withdrawEventService;
      _itemCustomFieldValueService = itemCustomFieldValueService;
      _settings = settings;
      _copier = copier;
    }

    /// <summary>
    /// The assignments are materialized once, but the Select is lazy: the property copy runs on
    /// enumeration, and each enumeration of the result creates new QuantitiesListView objects.
    /// </summary>
    public IEnumerable<QuantitiesListView> GetList(string itemId, string deviceId)
    {
      var assignments = _locationAssignmentService.GetItemAssignmentViews(deviceId, itemId, null, null).ToArray();
      return assignments.Select(assignmentView =>
      {
        var resultique = new QuantitiesListView();
        _copier.CopyProperties(assignmentView, resultique);
        return resultique;
      });
    }

    /// <summary>
    /// Returns one adjustment row per requested assignment that belongs to this device, enriched
    /// with item, vendor, barcode, serial and location data. The rows are then grouped and ordered
    /// by the iterator service. A null array throws; ids not found for the device are dropped
    /// silently.
    /// </summary>
    public IEnumerable<ItemLocationForAdjustmentView> CreateAdjustmentList(AdjustItem[] locationAssignments,
      string deviceId)
    {
      var assignmentIds = locationAssignments.Select(x => x.Id).ToArray();
      var itemIds = locationAssignments.Select(x => x.ItemId).ToArray();
      string locale = Thread.CurrentPrincipal.GetLocale();

      // Sort order is Rule as an integer, then oldest LastRestock, then device type priority, then
      // device Id, module Order and location name. ThenByDescending on a bool puts true before
      // false, so vending machines come first, then item locators, then storage cabinets, then any
      // other type. The description uses the translation for the current principal's locale,
      // falling back to the "Default" culture, and stays null if neither exists.
      var assignments = _locationAssignmentService.GetEntitiesViews(deviceId, itemIds, true, true)
        .AsEnumerable()
        .Where(assignment => assignmentIds.Contains(assignment.Id) &&
                             (assignment.Location.StorageDevice.DeviceId == deviceId))
        .OrderBy(assignment => (int)assignment.Rule)
        .ThenBy(assignment => assignment.LastRestock)
        .ThenByDescending(assignment => assignment.Location.StorageDevice.DeviceType == DeviceType.VendingMachine)
        .ThenByDescending(assignment => assignment.Location.StorageDevice.DeviceType == DeviceType.ItemLocator)
        .ThenByDescending(assignment => assignment.Location.StorageDevice.DeviceType == DeviceType.StorageCabinet)
        .ThenBy(assignment => assignment.Location.StorageDevice.Id)
        .ThenBy(assignment => assignment.Location.StorageModule?.Order)
        .ThenBy(assignment => assignment.Location.Name)
        .Select(assignment => new
        {
          assignment,
          translation = assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale) ??
            assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
        })
        .Select(p =>
          new
          {
            Id = p.assignment.Id,
            ItemId = p.assignment.ItemId,
            Item = p.assignment.Item,
            VendorItem = p.assignment.Item.VendorItem,
            ManufacturerItem = p.assignment.Item.ManufacturerItem,
            Description = p.translation?.TranslationEntry.Translation,
            LocationId = p.assignment.LocationId,
            LocationPosition = new Dimension
            {
              Z = p.assignment.Location.Z,
              X = p.assignment.Location.X,
              Y = p.assignment.Location.Y,
            },
            LocationDimension = new Dimension
            {
              X = p.assignment.Location.Dimension?.X,
              Y = p.assignment.Location.Dimension?.Y,
              Z = p.assignment.Location.Dimension?.Z,
            },
            StorageDevice = p.assignment.Location.StorageDevice,
            StorageModule = p.assignment.Location.StorageModule,
            LocationName = p.assignment.Location.DisplayName,
            Quantity = p.assignment.Quantity,
            SerialNumbers = p.assignment.SerialNumbers,
            Rule = p.assignment.Rule,
            DispenseUnit = p.assignment.Item.Units?.DispenseUnit,
            PackageQuantity = p.assignment.Item.PackageQuantity ?? 1,
            IsOpenStorageDevice = p.assignment.Location.StorageDevice.DeviceType == DeviceType.StorageCabinet,
            IsCoilStorageDevice = p.assignment.Location.StorageDevice.DeviceType == DeviceType.VendingMachine,
            IsControlledStorageModule = p.assignment.Location.StorageModule?.IsControlled ?? false,
            StorageDeviceId = p.assignment.Location.StorageDevice.Id,
            StorageModuleOrder = p.assignment.Location.StorageModule?.Order ?? 1,
            LotNumber = p.assignment.LotNumber,
          })
        .ToArray();

      // Loads every item barcode, not only those of the requested items. The ILookup indexer
      // yields an empty sequence for a missing key, so FirstOrDefault gives null rather than
      // throwing; the vendor barcode still wins when present.
      ILookup<string, string> itemBarCodes = _codeEntityRepository.Get()
        .Where(x => x.CodeType == CodeType.BarCode && x.EntityType == "Item")
        .ToLookup(x => x.EntityId, x => x.Code);

      var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

      // Serial instances are keyed by item only. Each row of an item therefore lists all of that
      // item's serials on the device, whatever location they sit in.
      var serialNumbers = _serializedItemInstanceService.GetEntitiesViews(deviceId, itemIds)
        .ToLookup(x => x.ItemId);

      // Storage cabinets and vending machines both count as open devices here, while
      // IsCoilStorageDevice stays true only for vending machines. PackageQuantity and
      // StorageModuleOrder default to 1 when missing. The lot number is exposed only for
      // lot-tracked items.
      var adjustmentViews = assignments.AsEnumerable()
        .Select(view =>
        new ItemLocationForAdjustmentView
        {
          Id = view.Id,
          ItemId = view.ItemId,
          ItemExternalId = view.Item.ExternalId,
          ItemName = view.Item.Name,
          OwnCategory = view.Item.Category?.Name,
          ItemType = view.Item.Type,
          LocationRule = view.Rule,
          CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(legacyCustomFields,
            view.Item.CustomField1, view.Item.CustomField2, view.Item.CustomField3),
          Vendor = view.VendorItem?.VendorName,
          Manufacturer = view.ManufacturerItem?.ManufacturerName,
          OrderCode = view.VendorItem?.OrderCode,
          ServiceCode = view.Item.HasServiceCalibration ? view.Item.ServiceCalibration.Code : null,
          BarCode = view.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),
          LocationId = view.LocationId,
          LocationName = view.LocationName,
          LocationPosition = view.LocationPosition,
          LocationDimension = view.LocationDimension,
          StorageDeviceId = view.StorageDeviceId,
          StorageDeviceName = view.StorageDevice.Name,
          StorageModuleName = view.StorageModule?.Name,
          StorageDeviceManufacturer = view.StorageDevice.Manufacturer,
          IsOpenStorageDevice = view.IsOpenStorageDevice || view.IsCoilStorageDevice,
          IsCoilStorageDevice = view.IsCoilStorageDevice,
          IsControlledStorageModule = view.IsControlledStorageModule,
          StorageModuleOrder = view.StorageModuleOrder,
          AvailableQuantity = view.Quantity,
          UnitOfMeasure = view.DispenseUnit,
          Quantity = view.Quantity,
          PackageQuantity = view.PackageQuantity,
          SerialNumbers = serialNumbers[view.ItemId].Select(x => x.SerialNumber).ToArray(),
          IsSerialized = view.Item.IsSerialized,
          IsAssembly = view.Item.IsAssembly,
          Description = view.Description,
          Capabilities = (long)view.StorageDevice.Capabilities,
          HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
          LotNumber = view.Item.HasLotNumbersTracking ? view.LotNumber : null,
        }).ToArray();
      // Both calls get the same array, with group IDs calculated first, so the ordering step sees
      // the calculated groups; the ordered result is what the caller receives.
      _locationIteratorService.CalculateGroupIDs(adjustmentViews);
      return _locationIteratorService.OrderLocations(adjustmentViews);
    }

    /// <summary>
    /// Applies counted quantities for the given assignments and writes withdraw and placement
    /// events under one transactionId. Indexer lookups inside the loop throw KeyNotFoundException
    /// if an entity's assignment was not loaded for this device, or if its item has no device
    /// assignment.
    /// </summary>
    public void Add(AdjustItem[] entities, string deviceId, string transactionId)
    {
      // Duplicate entity ids collapse in this set, but the loop below still visits every entity,
      // so a duplicated entry is applied once per occurrence.
      var assignmentIds = new HashSet<string>(entities.Select(x => x.Id));
      var itemIds = entities.Select(x => x.ItemId).Distinct().ToArray();

      var assignments = _locationAssignmentService.GetEntitiesViews(deviceId, itemIds, true, true)
        .Where(x => assignmentIds.Contains(x.Id))
        .ToDictionary(x => x.Id);

      // Single requires exactly one settings row and throws otherwise.
      var setting = _settings.Get().Single();

      var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

      var customFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFields);

      // Keyed by ItemId, so ToDictionary throws if the device returns two assignments for the same
      // item.
      var deviceAssignments = _deviceAssignmentService.GetEntitiesIncludedViews(
          deviceId)
        .Where(x => itemIds.Contains(x.ItemId))
        .ToDictionary(x => x.ItemId);

      // Only vendors referenced by the involved items are loaded, in one query reused for every
      // entity.
      var vendorIds = new HashSet<string>(deviceAssignments.Values
        .Where(x => x.Item.VendorItem?.VendorId != null)
        .Select(x => x.Item.VendorItem?.VendorId)
        .Distinct());

      var vendors = _vendorSettingsRepository.Get()
        .Where(x => vendorIds.Contains(x.Id))
        .ToDictionary(x => x.Id);

      foreach (var entity in entities)
      {
        var assignmentView = assignments[entity.Id];
        
        var deviceAssingmentView = deviceAssignments[assignmentView.ItemId];
          
        // vendorSettings stays null when the item has no vendor, or when the vendor has no
        // settings row; the event helpers receive that null as-is.
        VendorSettings vendorSettings = null;
        if (!string.IsNullOrEmpty(deviceAssingmentView.Item.VendorItem?.VendorId) &&
            vendors.ContainsKey(deviceAssingmentView.Item.VendorItem?.VendorId))
          vendorSettings = vendors[deviceAssingmentView.Item.VendorItem.VendorId];

        // Serialized items ignore the quantity difference and reconcile the listed serial numbers
        // against the instances already known for the device.
        if (deviceAssingmentView.Item.IsSerialized)
        {
          // Serial lookup is case-insensitive and re-queried for each entity, so moves saved for
          // an earlier entity are visible here. Serials missing from this map are skipped below;
          // no new instances are created.
          var assignedSerialNumbers = _serializedItemInstanceService.GetEntitiesViews(
              deviceId,
              itemIds)
            .Where(instance => instance.ItemId == entity.ItemId)
            .ToDictionary(instance => instance.SerialNumber,
              instance => instance, StringComparer.InvariantCultureIgnoreCase);

          int serialNumberIndex = 0;
          var serialCount = new Dictionary<string, int>();

          // A null SerialNumbers list is treated as empty, which unassigns every serial of the
          // item currently at this location.
          foreach (var serialNumber in entity.SerialNumbers ?? new List<string>())
          {
            if (assignedSerialNumbers.ContainsKey(serialNumber))
            {
              var instance = assignedSerialNumbers[serialNumber];
              // check if it's moving from other loc
              if (instance.StockLocationId != entity.LocationId)
              {
                // update earlier loc
                if (!string.IsNullOrEmpty(instance.StockLocationId))
                {
                  // Single throws unless exactly one assignment of this item exists at the old
                  // location with the same rule.
                  var oldAssignment = _locationAssignmentService.GetEntitiesViews(deviceId, new[] { entity.ItemId }, true, true)
                    .Single(x => x.LocationId == instance.StockLocationId && x.Rule == entity.LocationRule);
                  // A counter is kept per old location and is post-decremented on each use.
                  // Successive serials taken from the same old location get index offsets of 0,
                  // -1, -2, which lower each event's QuantityBeforeTransaction.
                  if (!serialCount.ContainsKey(instance.StockLocationId))
                  {
                    serialCount.Add(instance.StockLocationId, 0);
                  }

                  // Passing null as the quantity makes CalculateQuantity return 1, since a serial
                  // number is set.
                  AddWithdrawEvent(entity, null, deviceAssingmentView, oldAssignment, vendorSettings, setting,
                    customFields, legacyCustomFields, serialNumber, instance.LotNumber, deviceId, transactionId,
                    serialCount[instance.StockLocationId]--);
                  // For serialized items the stored quantity is always 0, so the 0 passed here
                  // only feeds the MaxQuantity check.
                  UpdateQuantity(oldAssignment, deviceAssingmentView, 0, null, deviceId);
                }

                // The instance is re-pointed and saved before the placement event is written. The
                // placement index counts up (0, 1, 2) for each serial placed at the target
                // location.
                instance.StockLocationId = assignmentView.LocationId;

                _serializedItemInstanceService.AddOrUpdate(instance);

                AddPlacementEvent(entity, null, deviceAssingmentView, assignmentView, vendorSettings, setting,
                  customFields, legacyCustomFields, serialNumber, instance.LotNumber, deviceId, transactionId,
                  serialNumberIndex++);
              }

              // Every listed serial that was found is removed, whether it moved or was already
              // here. Only unlisted instances remain for the unassign loop.
              assignedSerialNumbers.Remove(serialNumber);
            }
          }

          // unassign extra, no longer listed items
          foreach (var instance in assignedSerialNumbers.Values
            .Where(instance => instance.StockLocationId == entity.LocationId))
          {
            // Remaining instances still at this location were not listed, so they are unassigned
            // with a withdraw event each. The index continues from the placement count and counts
            // down. For example, after two placements the withdrawals use offsets 2, then 1.
            instance.StockLocationId = null;
            _serializedItemInstanceService.AddOrUpdate(instance);
            AddWithdrawEvent(entity, null, deviceAssingmentView, assignmentView, vendorSettings, setting, customFields,
              legacyCustomFields, instance.SerialNumber, instance.LotNumber, deviceId, transactionId,
              serialNumberIndex--);
          }

          // entity.Quantity is what the MaxQuantity check uses, while UpdateQuantity still stores
          // 0 for the serialized item.
          UpdateQuantity(assignmentView, deviceAssingmentView, entity.Quantity, null, deviceId);
        }
        else if (assignmentView.Quantity != entity.Quantity ||
                 (assignmentView.LotNumber != entity.LotNumber && deviceAssingmentView.Item.HasLotNumbersTracking))
        {
          // For a lot-tracked item with a new lot, the whole old stock is withdrawn under the old
          // lot and the full new count placed under the new lot. For example, 5 of lot A recounted
          // as 7 of lot B gives a withdraw of 5 (A) and a placement of 7 (B). The withdraw is
          // skipped when nothing was stocked.
          if (assignmentView.LotNumber != entity.LotNumber && deviceAssingmentView.Item.HasLotNumbersTracking)
          {
            if (assignmentView.Quantity > 0)
            {
              AddWithdrawEvent(entity, assignmentView.Quantity, deviceAssingmentView, assignmentView, vendorSettings,
                setting, customFields, legacyCustomFields, null, assignmentView.LotNumber,
                deviceId, transactionId, 0);
            }

            AddPlacementEvent(entity, entity.Quantity, deviceAssingmentView, assignmentView, vendorSettings, setting,
              customFields, legacyCustomFields, null, entity.LotNumber, deviceId, transactionId, 0);
          }
          else if (assignmentView.Quantity < entity.Quantity)
          {
            // A null quantity lets CalculateQuantity use the absolute difference. For example, a
            // stock of 4 counted as 10 places 6.
            AddPlacementEvent(entity, null, deviceAssingmentView, assignmentView, vendorSettings, setting,
              customFields, legacyCustomFields, null, null, deviceId, transactionId, 0);
          }
          else
          {
            // Reached only when the count went down, e.g. 10 counted as 4 withdraws 6. Unchanged
            // entities never enter this branch, so they produce no events or updates.
            AddWithdrawEvent(entity, null, deviceAssingmentView, assignmentView, vendorSettings, setting,
              customFields, legacyCustomFields, null, null, deviceId, transactionId, 0);
          }

          // The entity's lot number is passed on even for items without lot tracking.
          UpdateQuantity(assignmentView, deviceAssingmentView, entity.Quantity, entity.LotNumber, deviceId);
        }
      }
    }

    /// <summary>
    /// Writes the adjusted quantity with reason InventoryAdjustment, stored as 0 for serialized
    /// items. It then compares adjustedQuantity plus the quantities of the item's other assignments
    /// at the same location against this assignment's MaxQuantity. MaxQuantity is only ever raised
    /// here, never lowered.
    /// </summary>
    private void UpdateQuantity(ItemLocationAssignmentView assignmentView,
      ItemDeviceAssignmentView deviceAssignmentView, int adjustedQuantity, string lotNumber, string deviceId)
    {
      var quantity = deviceAssignmentView.Item.IsSerialized ? 0 : adjustedQuantity;
      _quantityService.UpdateQuantity(assignmentView, quantity, ChangeReason.InventoryAdjustment, lotNumber);

      var otherAssignments = _locationAssignmentService
                            .GetEntitiesViews(deviceId, new[] { assignmentView.ItemId }, true, true)
                            .Where(x => x.LocationId == assignmentView.LocationId
                                        && x.Id != assignmentView.Id)
                            .AsEnumerable()
                            .ToArray();
      // For example, adjusted 8 with two siblings holding 3 and 2 gives 13. A MaxQuantity of 10 is
      // then raised to 13 on this assignment and on both siblings.
      var totalQuantity = adjustedQuantity + otherAssignments.Sum(x => x.Quantity);
      if (assignmentView.MaxQuantity < totalQuantity)
      {
        // The view still holds the quantity read before the update. Setting it first keeps the
        // saved entity from carrying the old quantity back.
        assignmentView.Quantity = quantity;
        assignmentView.MaxQuantity = totalQuantity;
        _locationAssignmentService.AddOrUpdate(_locationAssignmentService.Transform(assignmentView));
        foreach (var x in otherAssignments)
        {
          x.MaxQuantity = totalQuantity;
          _locationAssignmentService.AddOrUpdate(_locationAssignmentService.Transform(x));
        }
      }
    }

    /// <summary>
    /// Builds and inserts one withdraw event. QuantityBeforeTransaction is the assignment's current
    /// quantity plus serialNumberIndex, which lets several serial events in one call report stepped
    /// values. The event's lot falls back to the assignment's lot when none is given.
    /// </summary>
    private void AddWithdrawEvent(AdjustItem entity, int? withdrawQuantity, ItemDeviceAssignmentView deviceAssignmentView,
      ItemLocationAssignmentView assignmentView, VendorSettings vendorSettings, SettingsView settings,
      IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyCustomFields, string serialNumber,
      string lotNumber, string deviceId, string transactionId, int serialNumberIndex = 0)
    {
      var withdraw = new Withdraw
      {
        Quantity = withdrawQuantity ?? CalculateQuantity(entity, assignmentView, serialNumber),
        DeviceId = deviceId,
        ItemId = assignmentView.ItemId,
        StockLocationId = assignmentView.LocationId,
        Version = entity.Version,
        SerialNumber = serialNumber,
      };
      // Custom field values come from the device assignment's item, resolved against the legacy
      // field list loaded once in Add.
      var sfiCustomFieldValues = deviceAssignmentView.Item.GetSFIItemCustomFieldValues(legacyCustomFields);
      var deviceEvent = DailyUseOperationExtensions.FillEvent(new WithdrawEvent(), withdraw, EventType.WithdrawalNormal,
        deviceAssignmentView, assignmentView, vendorSettings, vendorSettings, settings, customFields,
        sfiCustomFieldValues);
      // TransactionId and QuantityBeforeTransaction are set after FillEvent, so these values are
      // the ones stored even if FillEvent set them too.
      deviceEvent.TransactionId = transactionId;
      deviceEvent.QuantityBeforeTransaction = assignmentView.Quantity + serialNumberIndex;
      deviceEvent.LotNumber = lotNumber ?? assignmentView.LotNumber;
      // Vendor details are applied just before insertion, with the repository supplied for any
      // further lookups the helper makes.
      ServiceVendorHelper.Update(deviceEvent, deviceAssignmentView.Item, vendorSettings,
        _vendorSettingsRepository);
      _withdrawEventService.Insert(deviceEvent);
    }

    /// <summary>
    /// Same construction as AddWithdrawEvent, but builds a Placement of type PlacementNormal and
    /// inserts it through the placement event service.
    /// </summary>
    private void AddPlacementEvent(AdjustItem entity, int? placementQuantity, ItemDeviceAssignmentView deviceAssignmentView, ItemLocationAssignmentView assignmentView,
      VendorSettings vendorSettings, SettingsView settings, IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyCustomFields, string serialNumber,
      string lotNumber, string deviceId, string transactionId, int serialNumberIndex = 0)
    {
      var sfiCustomFieldValues =
        deviceAssignmentView.Item.GetSFIItemCustomFieldValues(legacyCustomFields);
      var placement = new Placement
      {
        Quantity = placementQuantity ?? CalculateQuantity(entity, assignmentView, serialNumber),
        DeviceId = deviceId,
        ItemId = assignmentView.ItemId,
        StockLocationId = assignmentView.LocationId,
        Version = entity.Version,
        SerialNumber = serialNumber,
      };
      var deviceEvent = DailyUseOperationExtensions.FillEvent(new PlacementEvent(), placement, EventType.PlacementNormal, deviceAssignmentView,
        assignmentView, vendorSettings, vendorSettings, settings, customFields, sfiCustomFieldValues);
      deviceEvent.TransactionId = transactionId;
      deviceEvent.QuantityBeforeTransaction = assignmentView.Quantity + serialNumberIndex;
      deviceEvent.LotNumber = lotNumber ?? assignmentView.LotNumber;
      ServiceVendorHelper.Update(deviceEvent, deviceAssignmentView.Item, vendorSettings,
        _vendorSettingsRepository);
      _placementEventService.Insert(deviceEvent);
    }

    /// <summary>
    /// A non-blank serial number always means one unit. Otherwise the result is the absolute gap
    /// between counted and stored quantity, so 7 vs 3 and 3 vs 7 both give 4; the caller's choice
    /// of event carries the direction.
    /// </summary>
    private int CalculateQuantity(AdjustItem entity, ItemLocationAssignmentView assignmentView, string serialNumber)
    {
      return !string.IsNullOrWhiteSpace(serialNumber) ? 1 : Math.Abs(entity.Quantity - assignmentView.Quantity);
    }
  }
}
