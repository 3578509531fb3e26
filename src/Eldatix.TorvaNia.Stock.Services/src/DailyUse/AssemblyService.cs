/*
 * Records the creation of assemblies (items built from component items) in daily-use stock and
 * gives an assembly's view. Get builds that view from the item, with a description in the caller's
 * language and the serial numbers on a device. CreateListForPick merges duplicate pick requests
 * before the item service finds their locations. PickFromList books the component removals, either
 * from vending transactions passed as JSON or as direct picks and withdrawals. PickAssembly then
 * reads the withdraw events stored under the same transaction id. If they match the assembly's
 * relations, it marks serialized components as issued, adds the assembly pick and inserts an
 * AssemblyCreatedEvent; otherwise it reverses each withdrawal and re-adds it as an ordinary pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Lookups;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
  public class AssemblyService : IAssemblyService
  {
    private readonly IDailyUseItemService _itemService;
    private readonly IAssemblyItemRelationService _itemRelationService;
    private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
    private readonly IPickService _pickService;
    private readonly IWithdrawService _withdrawService;
    private readonly IWithdrawEventService _withdrawEventService;
    private readonly IAssemblyCreatedEventService _assemblyCreatedEventService;
    private readonly IVendingTransactionService _vendingTransactionService;
    private readonly IStorageDeviceRepository _storageDeviceRepository;
    private readonly IDeviceRepository _deviceRepository;
    private readonly IPickListRepository _pickListRepository;
    private readonly IVendorSettingsRepository _vendorSettingsRepository;
    private readonly ICustomFieldService _customFieldService;
    /// <summary>
    /// Used only by CreateNonAssemblyPicks to copy a withdraw event's properties onto a new Pick.
    /// </summary>
    private readonly ObjectCopier _copier;

    public AssemblyService(IDailyUseItemService itemService,
      IAssemblyItemRelationService itemRelationService,
      IPickService pickService, IWithdrawService withdrawService, 
      IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService, 
      IVendingTransactionService vendingTransactionService,
      IAssemblyCreatedEventService assemblyCreatedEventService,
      IStorageDeviceRepository storageDeviceRepostiory,
      IDeviceRepository deviceRepository,
      IPickListRepository pickListRepository,
      IVendorSettingsRepository vendorSettingsRepository,
      ICustomFieldService customFieldService,
      IWithdrawEventService withdrawEventService,
      ObjectCopier copier)
    {
      _itemService = itemService;
      _itemRelationService = itemRelationService;
      _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
      _deviceRepository = deviceRepository;
      _pickService = pickService;
      _withdrawService = withdrawService;
      _vendingTransactionService = vendingTransactionService;
      _storageDeviceRepository = storageDeviceRepostiory;
      _vendorSettingsRepository = vendorSettingsRepository;
      _pickListRepository = pickListRepository;
      _customFieldService = customFieldService;
      _withdrawEventService = withdrawEventService;
      _assemblyCreatedEventService = assemblyCreatedEventService;
      _copier = copier;
    }

    public AssemblyModelView Get(string itemId, string deviceId)
    {
      // First throws when no item has this id. deviceId narrows the serial numbers to that device.
      var item = _itemService.Get().Where(x => x.Id == itemId).First();

      // The description uses the translation for the caller's locale, then the "Default" entry;
      // with neither, or with no translations at all, Description stays null.
      var locale = System.Threading.Thread.CurrentPrincipal.GetLocale();
      var currentTranslation = item.Translations?.FirstOrDefault(x => x.TranslationEntry.CultureCode == locale)
        ?? item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default");

      // Instances are filtered to this item after the service returns every instance for the
      // device.
      var serializedItemInstances = _dailyUseSerializedItemInstanceService.GetEntitiesIncludedViews(deviceId).Where(x => x.ItemId == itemId)?.AsEnumerable();

      return new AssemblyModelView
      {
        Id = itemId,
        ItemId = itemId,
        ExternalId = item.ExternalId,
        Name = item.Name,
        ItemType = item.Type,
        PackageQuantity = item.PackageQuantity,
        OwnCategroy = item.CategoryId,
        Description = currentTranslation?.TranslationEntry.Translation,
        CustomField1 = item.CustomField1,
        CustomField2 = item.CustomField2,
        CustomField3 = item.CustomField3,
        IsSerialized = item.IsSerialized,
        Manufacturer = null,
        Vendor = null,
        HasLotNumbersTracking = item.HasLotNumbersTracking,
        SerialNumbers = serializedItemInstances?.Select(x => x.SerialNumber)?.ToArray()
      };
    }

    /// <summary>
    /// Returns the item service's locations for the merged requests; entries sharing an Id become
    /// one request with their quantities added.
    /// </summary>
    public IEnumerable<ItemLocationForPickView> CreateListForPick(string deviceId, IEnumerable<ItemRelationAvailableForPickView> assemblyItemPicks)
    {
      var availables = new List<AvailableForPickView>();

      var groups = assemblyItemPicks.GroupBy(x => x.Id);

      foreach (var group in groups)
      {
        if (group.Count() == 1)
        {
          availables.Add(group.First());
        }
        else
        {
          // Aggregate adds every later quantity into the group's first element and returns it, so
          // that caller-supplied object is changed in place. For example, entries for the same Id
          // with quantities 2 and 3 yield one entry holding 5.
          var summarized = group.Aggregate((p1, p2) => { p1.Quantity += p2.Quantity; return p1; });
          availables.Add(summarized);
        }
      }

      return _itemService.GetItemLocationsForPick(deviceId, availables.ToArray());
    }

    public void PickFromList(IEnumerable<Pick> picks, string transactionId, object dataContext, string deviceId)
    {

      if (dataContext != null)
      {
        var locations = new Dictionary<string, ItemType>(); //key: itemId, value: ItemType

        // A non-null dataContext is taken as the JSON text of a list of vending transactions, read
        // through its ToString.
        var transactions = JsonConvert.DeserializeObject<IEnumerable<VendingTransaction>>(dataContext.ToString());
        var itemWithdraws = new List<VendingTransaction>();
        var assetWithdraws = new List<VendingTransaction>();

        string manufacturer = null;
        foreach (var tran in transactions)
        {
        
          if (string.IsNullOrWhiteSpace(manufacturer))
          {
            // The storage device is looked up until a non-blank manufacturer is found; First
            // throws if a transaction names an unknown storage device.
            manufacturer = _storageDeviceRepository.Get().Where(x => x.Id == tran.StorageDeviceId).Select(x => x.Manufacturer).First();
          }
          // Each transaction is matched to the pick for the same stock location; First throws when
          // no pick has that location.
          var pick = picks.Where(p => p.StockLocationId == tran.StockLocationId).First();

          // Item types are cached by item id, so each item is read from the item service once per
          // call.
          if (!locations.ContainsKey(pick.ItemId))
          {
            locations.Add(pick.ItemId, _itemService.Get().Where(x => x.Id == pick.ItemId).Select(x => x.Type).First());
          }

          // Transactions whose item is an Asset go into itemWithdraws; every other type goes into
          // assetWithdraws, and the two lists are consumed through different ConsumeTransactions
          // overloads.
          if (locations[pick.ItemId] == ItemType.Asset)
          {
            itemWithdraws.Add(tran);
          }
          else
          {
            assetWithdraws.Add(tran);
          }
        }

        if (itemWithdraws.Count() > 0)
        {
          // Every pick is passed with the whole list, not only the transactions matched to it.
          foreach (var pick in picks)
          {
            _vendingTransactionService.ConsumeTransactions(transactionId, pick, itemWithdraws.AsReadOnly());
          }
        }

        if (assetWithdraws.Count() > 0)
        {
          foreach (var pick in picks)
          {
            _vendingTransactionService.ConsumeTransactions(transactionId, (Withdraw)pick, assetWithdraws.AsReadOnly());
          }
        }
      }
      else
      {
        
        // Without a data context each pick is booked directly, with device, user and role taken
        // from the arguments and current principal where the pick leaves them empty.
        foreach (var pick in picks)
        {
          // First throws if the pick's item id is unknown.
          var item = _itemService.Get().Where(x => x.Id == pick.ItemId).Select(x=> new { Id = x.Id, ItemType = x.Type }).First();
          
          if (string.IsNullOrEmpty(pick.DeviceId))
          {
            pick.DeviceId = deviceId;
          }
          if (string.IsNullOrEmpty(pick.UserName))
          {
            pick.UserName = Thread.CurrentPrincipal.GetUserName();
          }
          if (string.IsNullOrEmpty(pick.UserGroupName))
          {
            pick.UserGroupName = Thread.CurrentPrincipal.GetRole();
          }

          pick.TransactionId = transactionId;

          // Asset items go through the pick service with the device id; all other types go through
          // the withdraw service.
          if (item.ItemType == ItemType.Asset)
          {
            _pickService.Add(pick, deviceId, transactionId);
          }
          else
          {
            _withdrawService.AddWithdraw(pick, transactionId);
          }
        }
      }
    }

    /// <summary>
    /// Marks each serial-numbered component withdrawn in the transaction as IssuedToAssembly. The
    /// instance is looked up on the withdrawal's own device; First throws if no instance has that
    /// serial number.
    /// </summary>
    private void UpdateSerializedItemInstancesForWithdraws(string transactionId)
    {
      var withdraws = _withdrawEventService.Get().Where(x => x.TransactionId == transactionId).ToArray();

      for (var i = 0; i < withdraws.Length; i++)
      {
        var withdraw = withdraws[i];
        if (!string.IsNullOrEmpty(withdraw.SerialNumber))
        {
          var serilizedItemView = _dailyUseSerializedItemInstanceService
            .GetEntitiesViews(withdraw.DeviceId, new[] { withdraw.ItemId }).Where(x => x.SerialNumber == withdraw.SerialNumber).First();

          serilizedItemView.InstanceStatus = SerializedInstanceStatus.IssuedToAssembly;
          _dailyUseSerializedItemInstanceService.AddOrUpdate(serilizedItemView);
        }
      }
    }

    /// <summary>
    /// Returns null when the transaction's withdrawals don't satisfy the assembly's relations; the
    /// withdrawals are then turned into ordinary picks. Otherwise it returns the assembly pick it
    /// built, not the one the pick service returns.
    /// </summary>
    public Pick PickAssembly(AssemblyQuantityModelView assemblyQuantity, string transactionId, string deviceId, string pickListId)
    {
      var relations = _itemRelationService.Get().Where(x => x.AssemblyId == assemblyQuantity.ItemId).ToArray();

      if (!CheckItemRelations(relations, transactionId))
      {
        CreateNonAssemblyPicks(relations, assemblyQuantity.SelectedCostAllocations, transactionId);

        return null;
      }
      else
      {
        // Serialized components are marked before the assembly pick is added, and only on this
        // branch.
        UpdateSerializedItemInstancesForWithdraws(transactionId);

        // A blank pickListId means no pick list; an id that matches none also leaves pickList
        // null.
        PickList pickList = String.IsNullOrWhiteSpace(pickListId) ? null : _pickListRepository.Get().FirstOrDefault(x => x.Id == pickListId);

        var pick = new Pick
        {
          DeviceId = deviceId,
          Id = null,
          ItemId = assemblyQuantity.ItemId,
          ItemState = null,
          SelectedCostAllocations = assemblyQuantity.SelectedCostAllocations,
          Quantity = assemblyQuantity.Quantity,
          DueDate = DateTimeOffset.Now,
          StockLocationId = null,
          AsSparePart = false,
          LotNumber = assemblyQuantity.LotNumber,
          PickListId = pickListId,
          SerialNumbers = new List<string> { assemblyQuantity.SerialNumber },
          TransactionId = transactionId,
          CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
          UserName = Thread.CurrentPrincipal.GetUserName(),
          UserGroupName = Thread.CurrentPrincipal.GetRole()
        };

        var result = _pickService.AddForAssembly(pick, deviceId, transactionId, pickList);

        // The event is built from the first pick the service returns, so its values come from that
        // stored pick and not from the local one.
        AddAssemblyCreatedEvent(result.First(), relations, pickList, transactionId);

        return pick;
      }
    }

    /// <summary>
    /// Returns true unless some component that is itself an assembly lacks matching withdrawals.
    /// Components of other types are skipped, so empty relations, or relations without
    /// sub-assemblies, pass. For each sub-assembly, the summed withdraw quantities in the
    /// transaction must equal the summed relation quantities. For example, relations of 2 and 1
    /// need 3: withdrawals of 1 and 2 pass, while a single withdrawal of 2 fails and logs 2 against
    /// 3.
    /// </summary>
    private bool CheckItemRelations(AssemblyItemRelation[] relations, string transactionId)
    {
      var lookupWithdraws = _withdrawEventService.Get().Where(x => x.TransactionId == transactionId).ToArray();

      var itemIDs = relations.Select(x => x.AssemblyItemId).ToArray();
      var subAssemblyIds = _itemService.Get().Where(i => i.Type == ItemType.Assembly && itemIDs.Contains(i.Id)).Select(x => x.Id).ToArray();

      foreach (var relationGroup in relations.GroupBy(x => x.AssemblyItemId))
      {
        if (!subAssemblyIds.Contains(relationGroup.Key))
        {
          continue;
        }

        var withdraws = lookupWithdraws.Where(x => x.ItemId == relationGroup.Key).ToArray();

        if (withdraws.Count() == 0)
        {
          var customerId = Thread.CurrentPrincipal.GetCustomerId();
          StockEventSource.DailyUseInstanceLog
            .FailedToCreateAssemblyWithdrawNotFound(customerId, relationGroup.First().AssemblyId, relationGroup.Key);
            // The first failing component ends the check after logging; later components aren't
            // examined.
            return false;
        }

        if (withdraws.Sum(x => x.Quantity) != relationGroup.Sum(x => x.Quantity))
        {
          var customerId = Thread.CurrentPrincipal.GetCustomerId();
          StockEventSource.DailyUseInstanceLog
            .FailedToCreateAssemblyWithdrawQuantityNotEqualToRequiredQuantity(customerId,
              relationGroup.First().AssemblyId,
              withdraws.Sum(x => x.Quantity), relationGroup.Sum(x => x.Quantity));

          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Undoes each withdrawal of the transaction and re-adds it as an ordinary pick carrying the
    /// given cost allocations.
    /// </summary>
    private void CreateNonAssemblyPicks(AssemblyItemRelation[] relations,
      ICollection<SelectedCostAllocation> costAllocations,
      string transactionId)
    {
      foreach (var withdraw in _withdrawEventService.Get().Where(x => x.TransactionId == transactionId).ToArray())
      {
        var pick = new Pick();

        // The pick is copied before the event is changed, so it keeps the original id and positive
        // quantity.
        _copier.CopyProperties(withdraw, pick);
        pick.SelectedCostAllocations = costAllocations;
        // A rule already copied from the withdrawal is kept; only a null rule is parsed from the
        // stored text.
        pick.LocationRule = pick.LocationRule ?? TextToRule(withdraw.StockLocationRule);

        // The pre-transaction quantity is saved before the event is rewritten, and .Value throws
        // if it is null.
        var quantityBeforeTransaction = withdraw.QuantityBeforeTransaction.Value;
        withdraw.Id = Guid.NewGuid().ToString();
        // The same event object is reused as a reversal with a fresh id and negated quantity. For
        // example, a withdrawal of 3 with 10 before becomes a reversal of -3 with 10 + (-3) = 7
        // before, and the pick is then added with the saved 10.
        withdraw.Quantity = -1 * withdraw.Quantity;
        withdraw.QuantityBeforeTransaction = withdraw.QuantityBeforeTransaction + withdraw.Quantity;
        withdraw.TimeStamp = DateTimeOffset.UtcNow;

        _withdrawEventService.Insert(withdraw);

        _pickService.Add(pick, withdraw.DeviceId, withdraw.TransactionId, quantityBeforeTransaction, OperationFlowType.NonAssemblyPick);
      }
    }

    /// <summary>
    /// "New" maps to Consolidated and null or empty text to null. Other text is parsed as an enum
    /// name, or as a number, which Enum.Parse also accepts. Text that fails is logged and yields
    /// null instead of throwing.
    /// </summary>
    private static LocationAssignmentRule? TextToRule(string assignmentRule)
    {
      if (assignmentRule == "New")
      {
        return LocationAssignmentRule.Consolidated;
      }

      LocationAssignmentRule? locationRule;

      try
      {
        locationRule = !string.IsNullOrEmpty(assignmentRule)
          ? (LocationAssignmentRule)Enum.Parse(typeof(LocationAssignmentRule), assignmentRule)
          : default(LocationAssignmentRule?);
      }
      catch (Exception)
      {
        StockEventSource.DailyUseInstanceLog.Failure($"{assignmentRule} is not a valid value for {nameof(LocationAssignmentRule)}.");
        locationRule = default(LocationAssignmentRule?);
      }

      return locationRule;
    }

    /// <summary>
    /// Builds and stores the AssemblyCreatedEvent for the assembly pick, with one
    /// PickedAssemblyItem per relation.
    /// </summary>
    private void AddAssemblyCreatedEvent(Pick pick, AssemblyItemRelation[] relations, PickList pickList, string transactionId)
    {
      var item = _itemService.Get().Where(x => x.Id == pick.ItemId).First();
      // A missing device only leaves DeviceName null, while an unknown item makes First throw.
      var device = _deviceRepository.Get().Where(x => x.Id == pick.DeviceId).FirstOrDefault();

      IReadOnlyDictionary<string, CustomFieldView> customFields = _customFieldService.GetItemCustomFieldViews();

      var pickedEvent = new AssemblyCreatedEvent
      {
        Id = Guid.NewGuid().ToString(),
        Type = EventType.AssemblyCreated,
        DeviceId = pick.DeviceId,
        DeviceName = device?.Name,
        TransactionId = transactionId,
        CustomerId = pick.CustomerId ?? Thread.CurrentPrincipal.GetCustomerId(),
        Username = pick.UserName,
        UserGroupName = pick.UserGroupName,
        UserFullName = System.Threading.Thread.CurrentPrincipal.GetUserFullName(),
        Quantity = pick.Quantity,
        UnitOfMeasure = item.Units?.DispenseUnit?.ToString(),
        IsAssembly = true,
        IsSerialized = item.IsSerialized,
        ItemId = pick.ItemId,
        TimeStamp = DateTimeOffset.UtcNow,
        Severity = EventSeverity.Information,
        SerialNumber = pick.SerialNumber,
        ItemExternalId = item.ExternalId,
        ItemTranslations = item.Translations.GetTranslationUnits(),
        ItemName = item.Name,
        ItemType = (int)item.Type,
        ItemTypeText = item.Type.ToString(),
        ItemOwnClassification = item.Classification.ToString(),
        OrderCode = item.VendorItem?.OrderCode,
        ExtraFields = item.CustomFieldValues.ToDictionary(customFields),
        PackageQuantity = item.PackageQuantity.GetValueOrDefault(1),
        CategoryId = item.Category?.Id,
        CategoryName = item.Category?.Name,
        CategoryPath = item.Category?.CreateCategoryPath(),
        GLAccount = item.GLAccount,
        PickListId = pickList?.Id,
        PickListName = pickList?.Name,
        PickListExternalId = pickList?.ExternalId
      }.FillLegacyCustomFields(item.CustomFieldValues, customFields);

      // Components are loaded once by distinct id; relations naming the same component each still
      // add their own entry below.
      string[] IDs = relations.Select(x => x.AssemblyItemId).Distinct().ToArray();

      var items = _itemService.Get().Where(x => IDs.Contains(x.Id)).ToArray();

      var locale = System.Threading.Thread.CurrentPrincipal.GetLocale();
      var relationItems = new List<PickedAssemblyItem>();
      foreach (var relation in relations)
      {
        // Each component is found in the loaded items; First throws if a relation names an item
        // that no longer exists.
        var assemblyItem = items.Where(x => x.Id == relation.AssemblyItemId).First();
        var currentTranslation = assemblyItem.Translations?.FirstOrDefault(x => x.TranslationEntry.CultureCode == locale)
          ?? assemblyItem.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default");

        relationItems.Add(new PickedAssemblyItem
        {
          ItemId = relation.AssemblyItemId,
          ItemType = (int)assemblyItem.Type,
          ItemName = assemblyItem.Name,
          ItemExternalId = assemblyItem.ExternalId,
          ItemDescription = currentTranslation?.TranslationEntry.Translation,
          GLAccount = assemblyItem.GLAccount,
          Positions = relation.Position,
          Quantity = relation.Quantity,
          UnitOfMeasure = assemblyItem.Units.DispenseUnit.ToString()
        });
      }

      pickedEvent.PickedItems = relationItems;

      ServiceVendorHelper.Update(pickedEvent, item, null, _vendorSettingsRepository);

      // The event is stored only after its picked items and the helper's changes are in place.
      _assemblyCreatedEventService.Insert(pickedEvent);
    }
  }
}
