/*
 * Checks stock entities before they are added, updated or deleted. Each check logs through
 * StockLog and returns a critical result with an error code at the first rule broken; if every
 * check passes, the base class's validation runs. Add and update both run the shared Validate
 * check first. It covers the satellite and central link, name uniqueness among non-deleted stocks,
 * the cost allocation set, region code length and custom field values. Delete and update then look
 * for dependent transfer lists, service lists, satellite stocks and devices; delete also asks the
 * purchase client for opened orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Model = Eldatix.TorvaNia.Stock;
using EventSource = Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    /// <summary>
    /// Overrides the base class's before-add, before-delete and before-update hooks and leaves the
    /// rest of the validation flow to the base class.
    /// </summary>
    public class StockValidationService
        : StockEntityValidationService<Model.Stock>, IStockValidationService
    {
        /// <summary>
        /// Holds the same repository instance that is passed to the base constructor; the methods
        /// query both this field and the inherited Repository.
        /// </summary>
        protected readonly IStockRepository StocksRepository;

        /// <summary>
        /// Created once in the constructor from the factory and used only by the delete check for
        /// opened orders.
        /// </summary>
        protected readonly IPurchaseClient PurchaseClient;
        protected readonly IServiceListRepository ServiceListRepository;
        protected readonly ITransferListRepository TransferListRepository;
        /// <summary>
        /// Used only to confirm that a non-empty CostAllocationSetId refers to an existing set.
        /// </summary>
        protected readonly ICostAllocationSetRepository _caSetRepository;
        /// <summary>
        /// Supplies the items of List-type custom fields; a List value must equal the Id of one of
        /// these items.
        /// </summary>
        private readonly ICustomFieldListItemRepository _customFieldListItemRepository;
        /// <summary>
        /// Supplies the custom field definitions whose Entity is Stock, with their type and
        /// mandatory flag.
        /// </summary>
        private readonly ICustomFieldRepository _customFieldRepository;

        public StockValidationService(IStockRepository stocks, 
                                      IPurchaseClientFactory purchaseClientFactory,
                                      IServiceListRepository serviceListRepository,
                                      ITransferListRepository transferListRepository,
                                      ICostAllocationSetRepository costAllocationSetRepository,
                                      ICustomFieldRepository customFieldRepository,
                                      ICustomFieldListItemRepository customFieldListItemRepository,
                                      StockEventSource log)
            : base(stocks, log)
        {
            ServiceListRepository = serviceListRepository;
            TransferListRepository = transferListRepository;
            _caSetRepository = costAllocationSetRepository;
            _customFieldRepository = customFieldRepository;
            _customFieldListItemRepository = customFieldListItemRepository;

            StocksRepository = stocks;

            PurchaseClient = purchaseClientFactory.Create();
        }


        /// <summary>
        /// Validate returns either Critical or Ok, so a result that isn't critical is dropped here
        /// and the base result decides.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAdd(Model.Stock entity)
        {
            var commonValidation = Validate(entity, EventSource.Operation.Add);
            if (commonValidation.IsCritical)
            {
                return commonValidation;
            }

            return base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            // Single throws if no stock or more than one stock has this id, so a missing id
            // surfaces as an exception rather than as a validation result.
            var stock = StocksRepository.Get().Single(x => x.Id == id);

            // A null Devices collection counts as having no devices.
            if (stock.Devices != null && stock.Devices.Any())
            {
                StockLog.CannotDeleteEntityWithAssignedChildren(stock, stock.Devices.ToArray());
                return Critical(ValidationErrorCode.HasAssignedEntities);
            }
            // Transfer lists are checked only for central and satellite stocks, because they link
            // a central stock to a satellite stock.
            if (stock.Type == StockType.Central || stock.Type == StockType.Satellite)
            {
                var transferListIdsWithAssignedStocks = TransferListRepository.Get().Where(x => x.CentralStockId == stock.Id || x.SatelliteStockId == stock.Id).Select(x => x.Id).ToList();
                if (transferListIdsWithAssignedStocks.Any())
                {
                    StockLog.CannotDeleteStockWithExistingTranferList(stock, transferListIdsWithAssignedStocks);
                    return Critical(ValidationErrorCode.CannotDeleteStockWithExistingTransferList);
                }
            }

            // Service lists are checked for every stock type.
            var serviceListIdsWithAssignedStocks = ServiceListRepository.Get().Where(x => x.StockId == stock.Id).Select(x => x.Id).ToList(); 
                    
            if (serviceListIdsWithAssignedStocks.Any())
            {
                StockLog.CannotDeleteStockWithExistingServiceList(stock, serviceListIdsWithAssignedStocks);
                return Critical(ValidationErrorCode.CannotDeleteStockWithExistingServiceList);
            }

            if (stock.Type == StockType.Central)
            {
                // Satellite stocks point to their central stock through CentralId, so a central
                // stock that still has satellites cannot be deleted.
                var stocksWithAssignedCentral = StocksRepository.Get().Where(x => x.CentralId == stock.Id);

                if (stocksWithAssignedCentral.Any())
                {
                    StockLog.CannotDeleteEntityWithAssignedChildren(stock, stocksWithAssignedCentral.ToArray());
                    return Critical(ValidationErrorCode.HasAssignedEntities);
                }
            }

            // Blocks on the async call until the purchase service answers; this remote call runs
            // only after every repository check has passed.
            var openedOrderIds = PurchaseClient.GetOpenedOrderIdsFromStockAsync(id).Result.ToList();
            if (openedOrderIds.Any())
            {
                StockLog.CannotDeleteStockWithOrderOpened(stock, openedOrderIds);
                return Critical(ValidationErrorCode.CannotDeleteStockOrderOpened);
            }

            return base.OnValidateBeforeDelete(id);
        }

        /// <summary>
        /// Unlike delete, the update path takes the stored entity from the inherited Repository and
        /// compares it with the incoming entity.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeUpdate(string id, Model.Stock entity)
        {
            var commonValidation = Validate(entity, EventSource.Operation.Update);
            if (commonValidation.IsCritical)
            {
                return commonValidation;
            }
            
            var existing = Repository.Get(id);

            // Turning a central stock into any other type is refused while satellites still
            // reference it.
            if (existing.Type == StockType.Central && entity.Type != StockType.Central)
            {
                var satelliteStocks = Repository.Get().Where(x => x.CentralId == existing.Id);

                if (satelliteStocks.Any())
                {
                    StockLog.UnableToChangeCentralStockTypeWhenSatelliteStocksAreConnected(existing);
                    return Critical(ValidationErrorCode.UnableToChangeCentralStockTypeWhenSatelliteStockIsConnected);
                }
            }

            // This runs when a central or satellite stock changes type, or when a satellite gets a
            // new central. Example: stored Satellite with CentralId "A" updated to Satellite with
            // CentralId "B" matches the second clause. An unchanged Central matches neither clause
            // and skips the check.
            if (((existing.Type == StockType.Central || existing.Type == StockType.Satellite) && existing.Type != entity.Type) 
                || (entity.Type == StockType.Satellite && existing.CentralId != entity.CentralId))
            {
                // Matches on entity.Id, not on the id parameter.
                var transferListIdsWithAssignedStocks = TransferListRepository.Get().Where(x => x.CentralStockId == entity.Id || x.SatelliteStockId == entity.Id);

                if (transferListIdsWithAssignedStocks.Any())
                {
                    // Reuses the transfer-list log entry from the delete path, while the returned
                    // code is the one for updates.
                    StockLog.CannotDeleteStockWithExistingTranferList(entity, transferListIdsWithAssignedStocks.Select(x => x.Id).ToList());
                    return Critical(ValidationErrorCode.CannotUpdateStockWithExistingTransferList);
                }
            }
            return base.OnValidateBeforeUpdate(id, entity);
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns at the first failure. On update, it runs
        /// before the stored entity is compared with the incoming one.
        /// </summary>
        private EntityValidationResult Validate(Model.Stock entity, EventSource.Operation operation)
        {
            if (entity.Type == StockType.Satellite)
            {
                // A satellite must name a central stock that the repository can find.
                if (entity.CentralId == null || Repository.Get(entity.CentralId) == null)
                {
                    StockLog.CannotFindCentralStockForStock(entity, operation);
                    return Critical(ValidationErrorCode.SatelliteStockWithoutCentralStock);
                }
            }

            // Mostly reached on update. On add, a satellite that references its own not-yet-stored
            // id usually already fails the lookup above.
            if (entity.Type == StockType.Satellite && entity.CentralId == entity.Id)
            {
                StockLog.SatelliteStockHasCentralAsItself(entity, operation);
                return Critical(ValidationErrorCode.SatelliteStockHasCentralAsItself);
            }

            // Only satellites may carry a CentralId; a null or empty value passes for every other
            // type.
            if (entity.Type != StockType.Satellite)
            {
                if (!string.IsNullOrEmpty(entity.CentralId))
                {
                    StockLog.OnlySatelliteStocksCanHaveCentralId(entity.Id);
                    return Critical(ValidationErrorCode.CentralIdSpecifiedForNonSatelliteStock);
                }
            }

            // Past the two checks above, only a satellite can reach this with a non-empty
            // CentralId. An id the repository can't resolve was already rejected above, so only
            // the referenced stock's type is checked here.
            if (!string.IsNullOrEmpty(entity.CentralId))
            {
                var centralStock = Repository.Get(entity.CentralId);

                if (centralStock != null)
                {
                    if (centralStock.Type != StockType.Central)
                    {
                        StockLog.OnlyCentralStocksCanBeSpecifiedAsCentralIdForSatelliteStock(entity.Id, entity.Type.ToString());
                        return Critical(ValidationErrorCode.StockOfNonCentralTypeSpecifiedAsCentral);
                    }
                }
            }

            // Deleted stocks don't reserve a name, and the entity's own Id is excluded so that an
            // update keeping its name passes.
            var stock = StocksRepository
                .Get()
                .Where(s => !s.IsDeleted)
                .FirstOrDefault(x => x.Name == entity.Name && x.Id != entity.Id);

            if (stock != null)
            {
                StockLog.NonUniqueNamesAreDisallowed(stock, entity, operation);
                return Critical(ValidationErrorCode.HasNonUniqueName);
            }

            // A null or empty CostAllocationSetId skips the existence check.
            if (!string.IsNullOrEmpty(entity.CostAllocationSetId) &&
                    !_caSetRepository.Get().Any(x => x.Id == entity.CostAllocationSetId))
            {
                StockLog.CASetNotExist(operation.ToString(), entity.CostAllocationSetId);
                return Critical(ValidationErrorCode.CASetNotExist);
            }

            // A null RegionCode passes, because the lifted comparison with null is false. A code
            // of 7 characters fails; 6 passes.
            if (entity.RegionCode?.Length > 6)
            {
                StockLog.RegionCodeTooLong(operation.ToString(), entity.ToString(), entity.RegionCode);
                return Critical(ValidationErrorCode.RegionCodeTooLong);
            }

            // Keyed by custom field Id; ToDictionary throws if two definitions share an Id. Fields
            // that belong to other entity types are left out, so values for them count as not
            // found.
            var cFieldsList = _customFieldRepository
                .Get()
                .Where(x => x.Entity == CustomFieldEntity.Stock)
                .Select(x => new { Id = x.Id, IsMandatory = x.IsMandatory, Type = x.Type})
                .ToDictionary(x => x.Id);

            // With no values supplied, the per-value checks are skipped, but the mandatory-field
            // loop below still runs.
            if (entity.CustomFieldValues?.Any() == true)
            {
                // Distinct Ids of List-type fields; they limit the list-item query below to the
                // fields that need it.
                var customFieldIdsOfListType = cFieldsList != null
                    ? new HashSet<string>(cFieldsList
                        .Values
                        .Where(x => x.Type == CustomFieldType.List)
                        .Select(x => x.Id))
                    .ToArray()
                    : null;

                // Maps each List field Id to its items as (item Id, display name) pairs. It stays
                // null when no List-type field is defined.
                var listFieldValuesLookup = customFieldIdsOfListType?.Any() == true ? _customFieldListItemRepository
                    .Get()
                    .Where(x => customFieldIdsOfListType.Contains(x.CustomFieldId))
                    .ToLookup(x => x.CustomFieldId, y => (Value: y.Id, DisplayedName: y.Name)) : null;

                foreach (var cfValue in entity.CustomFieldValues)
                {
                    // Values longer than 400 characters are rejected; a null value passes this
                    // check.
                    if (cfValue.Value?.Length > 400)
                    {
                        StockLog.PropertyMaximumLengthReached(
                            Thread.CurrentPrincipal.GetCustomerId(),
                            operation.ToString(),
                            cfValue.ToString(),
                            "CustomFieldValue.Value");

                        return Critical(ValidationErrorCode.CustomFieldValueLengthExceeded);
                    }

                    // A value whose field Id is missing from the dictionary is rejected.
                    if (!cFieldsList.TryGetValue(cfValue.CustomFieldId, out var cField))
                    {
                        StockLog.CustomFieldDoesNotExist(
                            Thread.CurrentPrincipal.GetCustomerId(),
                            operation.ToString(),
                            cfValue.CustomFieldId,
                            $"{nameof(StockCustomFieldValue)}, stockName={entity.Name}");
                        return Critical(ValidationErrorCode.CustomFieldNotFound);
                    }
                    
                    // A mandatory field with a null, empty or whitespace-only value fails here
                    // with the same code as the missing-field check below.
                    if (cField.IsMandatory && string.IsNullOrWhiteSpace(cfValue.Value))
                    {
                        StockLog.CustomFieldValueIsMandatory(
                            Thread.CurrentPrincipal.GetCustomerId(),
                            operation.ToString(),
                            cfValue.CustomFieldId,
                            $"{nameof(StockCustomFieldValue)}, stockName={entity.Name}");
                        return Critical(ValidationErrorCode.CustomFieldValueIsMandatory);
                    }

                    // bool.TryParse accepts "true" or "false" in any letter case, so "1" or "yes"
                    // is rejected; empty values skip the type checks.
                    if (!string.IsNullOrEmpty(cfValue.Value) && cField.Type == CustomFieldType.Boolean)
                    {
                        if (!bool.TryParse(cfValue.Value, out bool _))
                        {
                            StockLog.InvalidCustomFieldValue(
                                Thread.CurrentPrincipal.GetCustomerId(),
                                operation.ToString(),
                                cfValue.Value,
                                cfValue.CustomFieldId,
                                cField.Type.ToString(),
                                $"{nameof(StockCustomFieldValue)}, stockName={entity.Name}");
                            return Critical(ValidationErrorCode.CustomFieldValueInvalidForBooleanType);
                        }
                    }

                    if (!string.IsNullOrEmpty(cfValue.Value) && cField.Type == CustomFieldType.Date)
                    {
                        // DateTimeOffset.TryParse reads the text with the current culture's
                        // formats.
                        if (!DateTimeOffset.TryParse(cfValue.Value, out DateTimeOffset _))
                        {
                            StockLog.InvalidCustomFieldValue(
                                Thread.CurrentPrincipal.GetCustomerId(),
                                operation.ToString(),
                                cfValue.Value,
                                cfValue.CustomFieldId,
                                cField.Type.ToString(),
                                $"{nameof(StockCustomFieldValue)}, stockName={entity.Name}");
                            return Critical(ValidationErrorCode.CustomFieldValueInvalidForDateType);
                        }
                    }

                    if (!string.IsNullOrEmpty(cfValue.Value) && cField.Type == CustomFieldType.List)
                    {
                        // The lookup is non-null here, because a List field puts its Id into
                        // customFieldIdsOfListType. An Id with no items gives an empty sequence,
                        // so any non-empty value is then rejected.
                        var listValues = listFieldValuesLookup[cField.Id]
                            .Select(x => x.Value)
                            .ToList();

                        // A List value must equal an item's Id; the display names are only used in
                        // the error message.
                        if (!listValues.Contains(cfValue.Value))
                        {
                            StockLog.InvalidCustomFieldValue(
                                Thread.CurrentPrincipal.GetCustomerId(),
                                operation.ToString(),
                                cfValue.Value,
                                cfValue.CustomFieldId,
                                cField.Type.ToString(),
                                $"{nameof(StockCustomFieldValue)}, stockName={entity.Name}");
                            // The %VALID_VALUES% placeholder receives the item display names
                            // joined by ", ", for example "Red, Green".
                            return Critical(ValidationErrorCode.CustomFieldValueInvalidForListType,
                                new Dictionary<string, string> { { "%VALID_VALUES%", string.Join(", ", listFieldValuesLookup[cField.Id].Select(x => x.DisplayedName)) } });
                        }
                    }
                }
            }

            // Covers mandatory fields that are absent from CustomFieldValues, which the loop above
            // never visits.
            var mandatoryFields = cFieldsList.Where(x => x.Value.IsMandatory).Select(x => x.Value);


            //for each one that is mandatory
            foreach (var mandatoryField in mandatoryFields)
            {
                // Example: mandatory field F1 with no entry in CustomFieldValues fails here. An F1
                // entry that holds only whitespace was already rejected in the loop above.
                if (entity.CustomFieldValues == null || !entity.CustomFieldValues.Any(x => x.CustomFieldId == mandatoryField.Id && !string.IsNullOrWhiteSpace(x.Value)))
                {
                    StockLog.CustomFieldValueIsMandatory(
                        Thread.CurrentPrincipal.GetCustomerId(),
                        operation.ToString(),
                        mandatoryField.Id,
                        $"{nameof(StockCustomFieldValue)}, stockName={entity.Name}");
                    return Critical(ValidationErrorCode.CustomFieldValueIsMandatory);
                }

            }

            // Reached only when every check above has passed.
            return Ok();
        }
    }
}
