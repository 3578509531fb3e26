/*
 * Validates daily-use item requests before stock locations are listed for a return or a restock,
 * and before an item's location, device and serialized-instance assignments are added or updated.
 * Each check that fails writes its own event through the daily-use event source and returns a
 * Critical result with a message key. Checks run in a fixed order and the first failure ends the
 * method, so a later check assumes the earlier ones passed. Return checks depend on the single
 * settings record, restock checks on a small projection of the referenced items, and assignment
 * checks on the device-assignment and serialized-instance validation services followed by local
 * serial-number and lot-number rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Lookups;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class DailyUseItemValidationService : StockEntityValidationService<Item>, IItemValidationService, IDailyUseItemValidationService
    {
        private readonly IDailyUseItemLocationAssignmentValidationService _itemLocationAssignmentValidationService;
        private readonly IItemRepository _itemRepository;
        private readonly IDailyUseItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        private readonly IDailyUseItemLocationAssignmentRepository _itemLocationAssignment;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IDailyUseItemDeviceAssignmentValidationService _itemDeviceAssignmentValidationService;
        private readonly IDailyUseSerializedItemInstanceValidationService _dailyUseSerializedItemInstanceValidationService;
        private readonly IDailyUseStockLocationService _stockLocationService;
        private readonly IReadOnlySettingsService _settingsService;
        private readonly DailyUseEventSource _dailyUseLog;

        public DailyUseItemValidationService(
            IItemRepository repository,
            IDailyUseItemLocationAssignmentValidationService itemLocationAssignmentValidationService,
            IDailyUseItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            IDailyUseItemLocationAssignmentRepository itemLocationAssignment,
            IDailyUseSerializedItemInstanceService serializedItemInstanceService,
            IDailyUseItemDeviceAssignmentValidationService itemDeviceAssignmentValidationService,
            IDailyUseSerializedItemInstanceValidationService dailyUseSerializedItemInstanceValidationService,
            IDailyUseStockLocationService stockLocationService,
            IReadOnlySettingsService settingsService,
            DailyUseEventSource log)
            : base(repository, log.Log)
        {
            _itemLocationAssignmentValidationService = itemLocationAssignmentValidationService;
            _itemRepository = repository;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _itemLocationAssignment = itemLocationAssignment;
            _serializedItemInstanceService = serializedItemInstanceService;
            _itemDeviceAssignmentValidationService = itemDeviceAssignmentValidationService;
            _dailyUseSerializedItemInstanceValidationService = dailyUseSerializedItemInstanceValidationService;
            _stockLocationService = stockLocationService;
            _settingsService = settingsService;
            _dailyUseLog = log;
        }

        /// <summary>
        /// The return type arrives as a string and is compared with enum names, so a value that
        /// matches no TypeOfReturn name skips every type-specific branch.
        /// </summary>
        public EntityValidationResult ValidateBeforeGetLocationsForReturn(PickForReturnView entity, string typeOfReturn, string deviceId)
        {
            // LINQ Single throws unless exactly one settings record comes back, so a missing or
            // duplicated settings record surfaces as an exception rather than a validation result.
            var settings = _settingsService.Get().Single();

            // The installation-type check runs first, so with durable items disallowed a "Scrap"
            // request fails here with the installation-type key and never reaches the scrap/move
            // check below.
            if (typeOfReturn != TypeOfReturn.NotUsed.ToString() && typeOfReturn != TypeOfReturn.Recycle.ToString()
                && !settings.AreDurableItemsAllowed)
            {
                _dailyUseLog.Log.StockLocationAssignmentRuleDisabledForCurrentInstallationType(Operation.GetLocationsForReturn.ToString(), typeOfReturn);
                return Critical("OnlyReturnAsNotUsedIsSupportedByCurrentInstallationType");
            }

            if (typeOfReturn == TypeOfReturn.Scrap.ToString() || typeOfReturn == TypeOfReturn.Move.ToString())
            {
                _dailyUseLog.Log.LocationsCannotBeListedForOperation(Thread.CurrentPrincipal.GetCustomerId(), typeOfReturn);
                return Critical("ScrapAndMoveOperationsDoNotRequireLocations");
            }

            if (typeOfReturn == TypeOfReturn.Recycle.ToString())
            {
                if (!settings.IsRecycleActivated)
                {
                    _dailyUseLog.Log.RecycleNotActivated(Thread.CurrentPrincipal.GetCustomerId(), Operation.GetLocationsForReturn.ToString());
                    return Critical("RecycleNotActivated");
                }

                // The returned location is used only for a null check, to confirm that the device
                // has somewhere to recycle into.
                var recycleLocation = _stockLocationService.GetLocationsForRecycle(deviceId);
                if (recycleLocation == null)
                {
                    _dailyUseLog.Log.RecycleLocationMissing(Thread.CurrentPrincipal.GetCustomerId(), Operation.GetLocationsForReturn.ToString(), deviceId);
                    return Critical("RecycleLocationMissing");
                }
            }

            return Ok();
        }

        public EntityValidationResult ValidateBeforeGetLocationsForRestock(ItemRestockWithoutOrderView[] views)
        {
            // The item ids are collected once so that the repository is queried a single time for
            // all views, instead of once per view.
            var itemIds = new HashSet<string>(views.Select(x => x.ItemId).Distinct());
            // Only Id, Type and ExternalId are projected, and the results are keyed by Id so that
            // each view can look up its item in constant time.
            var itemCollection = _itemRepository.Get()
                .Filter(itemIds, x => itemIds.Contains(x.Id), x => new { x.Id, x.Type, x.ExternalId }, x => itemIds.Contains(x.Id))
                .Where(x => itemIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            foreach (var view in views)
            {
                // Views are checked in order and the first zero or negative quantity fails the
                // whole batch, even when earlier views were valid.
                if (view.Quantity <= 0)
                {
                    _dailyUseLog.Log.InvalidQuantityOnItemLocationsForRestock(Operation.GetLocationsForReturn, view.Quantity);
                    return Critical("InvalidQuantityOnItemLocationsForRestock");
                }

                // A view with no rule is never checked for its item type, and non-consumable items
                // accept any rule.
                if (view.Rule != null)
                {
                    var item = itemCollection[view.ItemId];
                    if (item.Type == ItemType.Consumable)
                    {
                        if (view.Rule != LocationAssignmentRule.ConsumableRestock)
                        {
                            _dailyUseLog.Log.InvalidAssignmentRuleForConsumableItems(Operation.GetLocationsForReturn, item.ExternalId, view.Rule.Value);
                            return Critical("InvalidAssignmentRuleForConsumableItems");
                        }
                    }
                }
            }
            return Ok();
        }

        public EntityValidationResult ValidateAssignmentsBeforeAddOrUpdate(string deviceId,
            DailyUseItemLocationAssignment itemLocationAssignment,
            DailyUseItemDeviceAssignment itemDeviceAssignment,
            IReadOnlyCollection<DailyUseSerializedItemInstance> serializedInstances)
        {
            // A device assignment with an empty id, or with an id the repository does not find, is
            // validated as an add; otherwise it is validated as an update of the stored record.
            var reslut = string.IsNullOrEmpty(itemDeviceAssignment.Id) || _itemDeviceAssignmentRepository.Get(itemDeviceAssignment.Id) == null
                ? _itemDeviceAssignmentValidationService.ValidateBeforeAdd(itemDeviceAssignment)
                : _itemDeviceAssignmentValidationService.ValidateBeforeUpdate(itemDeviceAssignment.Id, itemDeviceAssignment);
            // Only a critical result stops the method; the method ends in Ok(), so any
            // non-critical result from this check is not passed on.
            if (reslut.IsCritical)
                return reslut;

            // Single throws if no item, or more than one item, matches the location assignment's
            // ItemId.
            var item = _itemRepository.Get().Single(i => i.Id == itemLocationAssignment.ItemId);
            // A null or empty instance collection skips every serial-number and lot-number rule.
            if (serializedInstances != null && serializedInstances.Any())
            {
                // Duplicates inside the incoming batch are caught by comparing counts: serials A,
                // B, A give 2 distinct values against 3 instances and fail.
                if (serializedInstances.Select(instance => instance.SerialNumber).Distinct().ToArray().Length !=
                    serializedInstances.Count)
                {
                    _dailyUseLog.Log.SerialNumberIsNotUnique(
                        string.Join(",", serializedInstances.Select(instance => instance.SerialNumber).ToArray()), item,
                        Operation.Add);
                    return Critical("SerialNumberMustBeUnique");
                }

                foreach (var instance in serializedInstances)
                {
                    // Each instance must also pass the serialized-instance add rules on its own,
                    // and the first critical result is returned as it is.
                    reslut = _dailyUseSerializedItemInstanceValidationService.ValidateBeforeAdd(instance);
                    if (reslut.IsCritical)
                        return reslut;
                }
                // Existing instances of this item are keyed by (serial number, item id), so
                // lookups match only this item's serials.
                var existingSerializedInstances =
                    _serializedItemInstanceService.GetEntitiesViews(null, new[] {item.Id}, null).ToDictionary(
                        instance => Tuple.Create(instance.SerialNumber, instance.ItemId));

                // The first incoming serial that already exists for this item is the one reported
                // in the log.
                var existingInstance =
                    serializedInstances.Select(instance => instance.SerialNumber).FirstOrDefault(
                        sn => existingSerializedInstances.ContainsKey(Tuple.Create(sn, item.Id)));
                if (existingInstance != null)
                {
                    _dailyUseLog.Log.SerialNumberIsNotUnique(existingInstance, item, Operation.Add);
                    return Critical("SerialNumberMustBeUnique");
                }

                if (item.HasLotNumbersTracking)
                {
                    // A null, empty or whitespace lot number counts as missing, and this rule
                    // applies only when the item tracks lot numbers.
                    if (serializedInstances.Any(x => string.IsNullOrWhiteSpace(x.LotNumber)))
                    {
                        var missingLotNumbers = string.Join(", ",
                            serializedInstances.Where(x => string.IsNullOrWhiteSpace(x.LotNumber)));

                        _dailyUseLog.Log.LotNumberMissingInSerialInstance(
                            Thread.CurrentPrincipal.GetCustomerId(),
                            Operation.Add,
                            missingLotNumbers,
                            item.ToString());

                        return Critical("LotNumberMissing");
                    }
                }
            }

            return Ok();
        }
    }
}
