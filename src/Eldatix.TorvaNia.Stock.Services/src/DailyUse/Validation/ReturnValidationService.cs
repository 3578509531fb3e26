/*
 * Checks a stock return before it is recorded and answers with either Ok or a Critical result that
 * carries an error-reason name. Each failed check logs an event and returns at once, so only the
 * first failure is reported. The checks run in a fixed order. First come the return type and the
 * linked picks, which decide the single item. Then the item and target location, then installation
 * settings and serial numbers, and finally the quantity against what the picks still leave open.
 * The single-argument entry point runs the inherited checks on a ReturnedQuantity built from the
 * return before delegating to the full overload.
 */
using System;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    /// <summary>
    /// Validates returns against picks, items, stock locations, location assignments, serialized
    /// instances and installation settings, using the injected services and repositories.
    /// </summary>
    public class ReturnValidationService : EntityValidationService<ReturnedQuantity>, IReturnValidationService
    {
        private readonly IPickRepository _pickRepository;
        private readonly IDailyUseItemService _itemService;
        private readonly IDailyUseStockLocationService _dailyUseStockLocationService;
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
        private readonly DailyUseEventSource _log;
        private readonly IReadOnlySettingsService _settingsService;
        private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;

        /// <summary>
        /// The returned-quantity repository and the event source's Log go to the base validator.
        /// The remaining dependencies are kept for the return-specific checks.
        /// </summary>
        public ReturnValidationService(IReturnedQuantityRepository repository,
            IPickRepository pickRepository,
            IDailyUseItemService itemService,
            IDailyUseStockLocationService stockLocationService,
            IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService,
            IDailyUseItemLocationAssignmentService itemLocationAssignmentService,
            IReadOnlySettingsService settingsService,
            DailyUseEventSource log) : base(repository, log.Log)
        {
            _pickRepository = pickRepository;
            _itemService = itemService;
            _dailyUseStockLocationService = stockLocationService;
            _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            _settingsService = settingsService;
            _itemLocationAssignmentService = itemLocationAssignmentService;
            _log = log;
        }

        public EntityValidationResult ValidateBeforeAdd(Return entity)
        {
            // Only Quantity and DeviceId are copied, so the inherited checks see just those two
            // values of the return.
            var result = OnValidateBeforeAdd(new ReturnedQuantity
            {
                Quantity = entity.Quantity,
                DeviceId = entity.DeviceId
            });

            if (result.IsCritical)
            {
                return result;
            }

            // Passing null for the instance list makes the overload build it later from the
            // return's own serial numbers.
            return ValidateBeforeAdd(entity.DeviceId, null, entity);
        }
        /// <summary>
        /// The explicit instance list is optional. When it is given, only entries for the picked
        /// item are kept. An entry that survives supplies its own ToolLifeConsumed value for the
        /// tool-life checks.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(string deviceId, SerializedItemInstanceView[] serializedItemInstances, Return entity)
        {
            // I. Operation
            if (!Eldatix.TorvaNia.Stock.DailyUse.Lookups.TypeOfReturn.All.Contains(entity?.TypeOfReturn))
            {
                _log.Log.InvalidTypeOfReturn(entity?.ToString(), entity?.TypeOfReturn);
                return Critical(nameof(ErrorReason.InvalidTypeOfReturn));
            }

            // A missing Source and a Source with no picks are both rejected by the next check.
            var pickIds = entity.Source?.Picks.Select(x => x.PickId).ToArray();
            if (pickIds == null || !pickIds.Any())
            {
                this._log.Log.ReturnNotAssocciatedWithPick(Thread.CurrentPrincipal.GetCustomerId(), entity?.ToString());
                return Critical(nameof(ErrorReason.AllReturnsMustBeAssociatedWithPicks));
            }

            // Returnables totals the quantities already recorded against each pick, with 0 when
            // none exist. The step below uses it to work out how much can still be returned.
            var currentPicks = _pickRepository.Get().Where(p => pickIds.Contains(p.Id)).Select(x => new
            {
                x.Id,
                x.ItemId,
                x.Quantity,
                x.ReturnedQuantity,
                Returnables = x.ReturnedQuantities.Any() ? x.ReturnedQuantities.Sum(q => q.Quantity) : 0
            }).ToArray();

            // All linked picks must share one item. Picks for mixed items, or pick ids with no
            // stored pick, fail because the return cannot be tied to one item.
            var itemIds = currentPicks.Select(x => x.ItemId).Distinct().ToArray();
            if (itemIds.Length != 1)
            {
                this._log.Log.ReturnNotAssocciatedWithPick(Thread.CurrentPrincipal.GetCustomerId(), entity?.ToString());
                return Critical(nameof(ErrorReason.AllReturnsMustBeAssociatedWithPicks));
            }
            var itemId = itemIds[0];
            // Instances for other items are dropped. If the caller passed only such instances, the
            // list becomes empty, and a serialized item then fails the serial-number check.
            serializedItemInstances = serializedItemInstances?.Where(x => x.ItemId == itemId).ToArray();

            // II. Item
            var item = _itemService.Get().SingleOrDefault(existingItem => existingItem.Id == itemId);
            // SingleOrDefault yields null when the location is not visible for this device. That
            // case is rejected below, after the item checks.
            var stockLocation = _dailyUseStockLocationService.GetEntitiesIncludedViews(deviceId, entity.StockLocationId).SingleOrDefault();

            if (item == null)
            {
                _log.CannotFindItemForReturn(entity, Domain.Model.EventSource.Operation.Return);
                return Critical(nameof(ErrorReason.NonExistentItemInOperationAssignation));
            }
            else if (item.Status != ItemStatus.Release &&
                item.Status != ItemStatus.Outgoing &&
                item.Status != ItemStatus.Damaged &&
                item.Status != ItemStatus.Theft &&
                item.Status != ItemStatus.Lost)
            {
                _log.ReturnWithItemInStateOtherThanReleaseOrOutgoingIsDisallowed(entity, Domain.Model.EventSource.Operation.Return);
                return Critical(nameof(ErrorReason.ReturnWithItemInStateOtherThanReleaseOrOutgoingIsDisallowed));
            }
            else if (stockLocation == null)
            {
                _log.CannotFindStockLocationForReturn(entity, Domain.Model.EventSource.Operation.Return);
                return Critical(nameof(ErrorReason.NonExistentLocationInOperationAssignation));
            }
            else if (stockLocation?.Status == StockLocationStatus.Disabled)
            {
                _log.CannotUseStockLocationForOperationBecauseOfStatus(entity, stockLocation, Domain.Model.EventSource.Operation.Return);
                return Critical(nameof(ErrorReason.CannotReturnToDisabledLocation));
            }
            else if (stockLocation?.Status == StockLocationStatus.NotWeighted)
            {
                _log.CannotUseStockLocationForOperationBecauseOfStatus(entity, stockLocation, Domain.Model.EventSource.Operation.Return);
                return Critical(nameof(ErrorReason.CannotReturnToNotWeightedLocation));
            }

            // III. Item installation specific features
            var installationSettings = _settingsService.Get().Single();
            if (!installationSettings.IsServiceEnabled)
            {
                // A missing assignment gives a null view, so its rule is not ForService and the
                // return passes this check.
                var locationAssignmentView = _itemLocationAssignmentService.GetEntitiesViews(deviceId).FirstOrDefault(x => x.ItemId == item.Id && x.LocationId == stockLocation.Id);
                if (locationAssignmentView?.Rule == LocationAssignmentRule.ForService)
                {
                    _log.Log.ReturnToServiceLocationIsDisabledByCurrentInstallationType(Domain.Model.EventSource.Operation.Return, entity);
                    return Critical(nameof(ErrorReason.ReturnToServiceLocationIsDisabledByCurrentInstallationType));
                }
            }

            if (!installationSettings.AreDurableItemsAllowed)
            {
                var locationAssignmentView = _itemLocationAssignmentService.GetEntitiesViews(deviceId).FirstOrDefault(x => x.ItemId == item.Id && x.LocationId == stockLocation.Id);
                // When durable items are not allowed, a missing assignment also fails. The item
                // must be explicitly assigned to this location with the NotUsed rule.
                if (locationAssignmentView == null || locationAssignmentView.Rule != LocationAssignmentRule.NotUsed)
                {
                    _log.Log.StockLocationAssignmentRuleDisabledForCurrentInstallationType(Domain.Model.EventSource.Operation.Return, locationAssignmentView?.Rule);
                    return Critical(nameof(ErrorReason.OnlyReturnAsNotUsedIsSupportedByCurrentInstallationType));
                }
            }

            if (item.IsSerialized)
            {
                // A blank SerialNumber fails even when an instance list is supplied, and so does a
                // supplied list that was emptied by the item filter.
                if (string.IsNullOrWhiteSpace(entity.SerialNumber) || (serializedItemInstances != null && !serializedItemInstances.Any()))
                {
                    _log.CannotOperateSerializedItemWithoutSerialNumber("Return", item, Domain.Model.EventSource.Operation.Return);
                    return Critical(nameof(ErrorReason.OperationWithSerializedItemRequiresSerialNumber));
                }

                // IV. Serialized item instances
                var currentSerializedItemInstances = _dailyUseSerializedItemInstanceService.GetEntitiesViews(deviceId, new[] { item.Id }, new[] { null as string, stockLocation.Id }).ToArray();

                if (serializedItemInstances == null)
                {
                    // Each of the return's serial numbers becomes a bare view with no
                    // ToolLifeConsumed, so the tool-life comparisons below skip it.
                    serializedItemInstances = entity.SerialNumbers.Select(x => new SerializedItemInstanceView { SerialNumber = x }).ToArray();
                }

                foreach (var serializedItemInstance in serializedItemInstances)
                {
                    // Each serial must be a known instance of this item. It must also not already
                    // sit at the target location, so in practice only unlocated instances pass.
                    if (currentSerializedItemInstances.All(x => x.SerialNumber != serializedItemInstance.SerialNumber))
                    {
                        _log.SerialNumberIsInvalidForItem(new[] { serializedItemInstance.SerialNumber }, item, Domain.Model.EventSource.Operation.Return);
                        return Critical(nameof(ErrorReason.SerialNumberIsNotValidForTheItem));
                    }
                    else if (currentSerializedItemInstances.Any(i => i.StockLocationId == stockLocation.Id && i.SerialNumber == serializedItemInstance.SerialNumber))
                    {
                        _log.SerialNumberIsAlreadyAssignedToTheLocation(new[] { serializedItemInstance.SerialNumber }, item, stockLocation, Domain.Model.EventSource.Operation.Return);
                        return Critical(nameof(ErrorReason.SerialNumberIsAlreadyAssignedToTheLocation));
                    }

                    // Instances in Scrapped or Marketed status cannot be returned.
                    var scrappedSerializedInstance = currentSerializedItemInstances.FirstOrDefault(x => x.SerialNumber == serializedItemInstance.SerialNumber && (x.InstanceStatus == SerializedInstanceStatus.Scrapped || x.InstanceStatus == SerializedInstanceStatus.Marketed));
                    if (scrappedSerializedInstance != null)
                    {
                        _log.Log.OperationCannotBeDoneWithScrappedSerializedInstance("Return", scrappedSerializedInstance?.ToString());
                        return Critical(nameof(ErrorReason.CannotOperateWithScrappedSerializedItemInstance));
                    }

                    // The settings are read again for every instance. With tool life disabled, a
                    // supplied ToolLifeConsumed must equal the stored value. For example, sending
                    // 40 when 35 is stored fails, while sending null is allowed.
                    if (!_settingsService.Get().Single().IsToolLifeEnabled)
                    {
                        var instance = currentSerializedItemInstances.FirstOrDefault(x => x.SerialNumber == serializedItemInstance.SerialNumber);
                        if (serializedItemInstance.ToolLifeConsumed != null && instance?.ToolLifeConsumed != serializedItemInstance.ToolLifeConsumed)
                        {
                            _log.Log.CannotChangeToolLifeFeatureDisabled(Thread.CurrentPrincipal.GetCustomerId(), entity.ToString());
                            return Critical(nameof(ErrorReason.CannotChangeToolLifeFeatureDisabled));
                        }
                    }

                    // For assemblies, only Used and ForService returns may change
                    // ToolLifeConsumed. Any other return type must carry the stored value; a null
                    // from a bare view counts as a change unless the stored value is also null.
                    if (item.IsAssembly && entity.TypeOfReturn != Eldatix.TorvaNia.Stock.DailyUse.Lookups.TypeOfReturn.Used && entity.TypeOfReturn != Eldatix.TorvaNia.Stock.DailyUse.Lookups.TypeOfReturn.ForService &&
                        currentSerializedItemInstances.Any(x => x.SerialNumber == serializedItemInstance.SerialNumber && x.ToolLifeConsumed != serializedItemInstance.ToolLifeConsumed))
                    {
                        this._log.Log.ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus(Thread.CurrentPrincipal.GetCustomerId(), Domain.Model.EventSource.Operation.Return.ToString(), serializedItemInstance.SerialNumber);
                        return Critical(nameof(ErrorReason.ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus));
                    }
                }
            }

            // V. Quantity
            if (entity.Quantity <= 0)
            {
                _log.ReturnQuantityMustBeGreaterThanZero(entity, Domain.Model.EventSource.Operation.Return);
                return Critical(nameof(ErrorReason.ReturnQuantityLessOrEqualToZero));
            }

            // For each pick, the open amount is its Quantity minus its ReturnedQuantity (0 when
            // null) minus Returnables, and the open amounts of all picks are summed. For example,
            // a pick of 10 with ReturnedQuantity 2 and recorded returns of 3 leaves 5, so
            // returning 6 fails.
            var pickedQuantity = currentPicks.Select(x => x.Quantity - (x.ReturnedQuantity ?? 0) - x.Returnables).DefaultIfEmpty(0).Sum();
            if (entity.Quantity > pickedQuantity)
            {
                this._log.CannotReturnMoreItemsToLocationThanPicked(item, stockLocation, Domain.Model.EventSource.Operation.Return);
                return Critical(nameof(ErrorReason.CannotReturnMoreItemsToLocationThanPicked));
            }

            // Reached only when every applicable check has passed.
            return Ok();
        }
    }
}
