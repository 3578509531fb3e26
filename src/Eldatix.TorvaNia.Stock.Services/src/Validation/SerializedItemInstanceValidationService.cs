/*
 * Validates serialized item instances before they are added or updated, returning a critical
 * result with a message key at the first rule that fails. Both add and update run the shared
 * Validate method first. It checks the referenced item and stock location, serial number
 * uniqueness within the item, lot number rules and custom field values, and only when it passes
 * does control reach the base class checks. Updates also reject switching a located instance into
 * a prohibited status. Most failures are written to the stock event log before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class SerializedItemInstanceValidationService : StockEntityValidationService<SerializedItemInstance>,
        ISerializedItemInstanceValidationService
    {
        /// <summary>
        /// Statuses that an update may not switch an instance into while it has a stock location;
        /// keeping the instance's current status is still allowed.
        /// </summary>
        private static readonly SerializedInstanceStatus[] ProhibitedStatusesForInstanceInDevice =
        {
            SerializedInstanceStatus.Used,
            SerializedInstanceStatus.NotAvailable
        };

        private readonly IItemRepository _itemRepository;
        protected readonly IStockLocationRepository _stockLocationRepository;
        private readonly ICustomFieldListItemRepository _customFieldListItemRepository;
        private readonly ICustomFieldRepository _customFieldRepository;

        public SerializedItemInstanceValidationService(ISerializedItemInstanceRepository repository,
            IItemRepository itemRepository, IStockLocationRepository stockLocationRepository,
            ICustomFieldRepository customFieldRepository, ICustomFieldListItemRepository customFieldListItemRepository,
            StockEventSource log)
            : base(repository, log)
        {
            _itemRepository = itemRepository;
            _stockLocationRepository = stockLocationRepository;
            _customFieldRepository = customFieldRepository;
            _customFieldListItemRepository = customFieldListItemRepository;
        }

        /// <summary>
        /// Runs the shared checks with Operation.Insert and stops at a critical result, so
        /// base-class validation runs only for entities that already passed them.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAdd(SerializedItemInstance entity)
        {
            var result = Validate(entity, Operation.Insert);
            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeAdd(entity);
        }

        /// <summary>
        /// The shared checks run first, so the stored entity is read for the status rule only after
        /// the item, location and other rules have passed. The status rule applies only when the
        /// incoming entity names a stock location.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeUpdate(string id, SerializedItemInstance entity)
        {
            var result = Validate(entity, Operation.Update);
            if (result.IsCritical)
            {
                return result;
            }

            if (entity.StockLocationId != null)
            {
                // Reads the stored version by Id to tell a real status change from a resend of the
                // current one: stored Used with incoming Used passes, while another stored status
                // with incoming Used is rejected.
                var oldEntity = Repository.Get(entity.Id);
                if (entity.InstanceStatus != null && entity.InstanceStatus != oldEntity.InstanceStatus &&
                    ProhibitedStatusesForInstanceInDevice.Contains(entity.InstanceStatus.Value))
                {
                    StockLog.CannotSetStatusWhenInstanceIsInDevice(Thread.CurrentPrincipal.GetCustomerId(),
                        entity.InstanceStatus.ToString());
                    return Critical("CannotSetStatusWhenInstanceIsInDevice");
                }
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        /// <summary>
        /// Returns at the first failed rule, so later rules are not evaluated. The order is item,
        /// location, serial number, lot number, locked device, supplied custom field values, then
        /// absent mandatory fields.
        /// </summary>
        private EntityValidationResult Validate(SerializedItemInstance entity, Operation operation)
        {
            // Null and empty ItemId both fail with the same message key as an unknown item.
            if (String.IsNullOrEmpty(entity.ItemId))
            {
                StockLog.CannotCreateSerializedItemInstanceWithoutItem(entity, operation);
                return Critical("NonExistentItemInAssignation");
            }

            var item = _itemRepository.Get(entity.ItemId);
            if (item == null)
            {
                StockLog.CannotFindItemForSerializedItemInstance(entity, entity.ItemId, operation);
                return Critical("NonExistentItemInAssignation");
            }

            if (!item.IsSerialized)
            {
                return Critical("CannotAssignSerialedInstanceToNonSerializedItem");
            }

            // Declared outside the branch because the lot number check on update needs the loaded
            // location.
            StockLocation location = null;
            if (entity.StockLocationId != null)
            {
                location = _stockLocationRepository.Get(entity.StockLocationId);
                if (location == null)
                {
                    StockLog.CannotFindLocationForSerializedItemInstance(entity, entity.StockLocationId, operation);
                    return Critical("NonExistentLocationInAssignation");
                }
            }

            // Serial numbers only need to be unique among instances of the same item. Excluding
            // the entity's own Id keeps an update from clashing with its own stored row. Every
            // stored instance is read to build the set.
            var serialNumbers = new HashSet<string>(Repository.Get()
                .Where(instance => instance.ItemId == entity.ItemId && entity.Id != instance.Id)
                .Select(instance => instance.SerialNumber));
            if (serialNumbers.Contains(entity.SerialNumber))
            {
                StockLog.SerialNumberIsNotUnique(entity.SerialNumber, item, operation);
                return Critical("SerialNumberMustBeUnique");
            }

            // On insert a lot number is required whenever the item tracks lots, and a
            // whitespace-only value counts as missing. Updates are not checked by this rule.
            if (operation == Operation.Insert && item.HasLotNumbersTracking && string.IsNullOrWhiteSpace(entity.LotNumber))
            {
                StockLog.LotNumberMissingInSerialInstance(Thread.CurrentPrincipal.GetCustomerId(), operation, entity.ToString(), item.ToString());
                return Critical("LotNumberMissing");
            }

            // A changed lot number on a lot-tracked item whose instance has a location goes
            // through the locked-device helper, using the storage device behind that location.
            // Instances without a location skip this check.
            if (operation == Operation.Update && location != null)
            {
                var oldEntity = Repository.Get(entity.Id);
                if (entity.LotNumber != oldEntity.LotNumber && item.HasLotNumbersTracking)
                {
                    var device = location?.StorageDevice?.Device;
                    var lockedResult = LockedValidationServiceHelper.ValidationForAddDeleteEntityOnUnlockedDevice(operation, device, location.StorageDevice, entity.Id, "SerializedItemInstance", StockLog);
                    if (lockedResult.IsCritical)
                    {
                        return lockedResult;
                    }
                }
            }

            // Custom field definitions for serialized instances, keyed by Id. They are used both
            // to check the supplied values and to find mandatory fields that were not supplied.
            var customFieldsOfSerializedInstances = _customFieldRepository.Get()
                .Where(x => x.Entity == CustomFieldEntity.SerializedInstance)
                .Select(x => new { x.Id, x.IsMandatory, x.Type }).ToDictionary(x => x.Id);
            if (entity.CustomFieldValues?.Any() == true)
            {
                // Ids of list-type fields, so that only the list items that list values can be
                // matched against are loaded.
                var customFieldIdsOfListType = customFieldsOfSerializedInstances != null ?
                    new HashSet<string>(customFieldsOfSerializedInstances.Values.Where(x => x.Type == CustomFieldType.List).Select(x => x.Id)).ToArray() : null;
                // Groups the allowed list items by custom field Id. A list field with no items
                // yields an empty group, so any non-empty value for it fails.
                var listItems = customFieldIdsOfListType?.Any() == true ?
                    _customFieldListItemRepository.Get().Where(x => customFieldIdsOfListType.Contains(x.CustomFieldId))
                        .ToLookup(x => x.CustomFieldId, y => (Id: y.Id, Name: y.Name)) : null;
                foreach (var cfValue in entity.CustomFieldValues)
                {
                    // Length is checked before the field is looked up: a 400-character value
                    // passes and a 401-character value fails.
                    if (cfValue.Value?.Length > 400)
                    {
                        StockLog.PropertyMaximumLengthReached(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), cfValue.ToString(), "CustomFieldValue.Value");
                        return Critical("CustomFieldValueLengthExceeded");
                    }
                    // A value whose CustomFieldId is not a serialized-instance field is rejected,
                    // including one whose field is defined for another entity.
                    if (!customFieldsOfSerializedInstances.TryGetValue(cfValue.CustomFieldId, out var customField))
                    {
                        StockLog.CustomFieldDoesNotExist(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), cfValue.CustomFieldId, "SerializedItemInstanceCustomFieldValue, instance=" + entity.ItemId + "/" + entity.SerialNumber);
                        return Critical("CustomFieldNotFound");
                    }
                    // Empty values skip the type checks below, so only mandatory fields require
                    // content.
                    if (customField.IsMandatory && string.IsNullOrWhiteSpace(cfValue.Value))
                    {
                        StockLog.CustomFieldValueIsMandatory(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), cfValue.CustomFieldId, "SerializedItemInstanceCustomFieldValue, instance=" + entity.ItemId + "/" + entity.SerialNumber);
                        return Critical("CustomFieldValueIsMandatory");
                    }
                    // bool.TryParse accepts only true or false, ignoring case, so a value such as
                    // 1 is rejected.
                    if (!string.IsNullOrEmpty(cfValue.Value) && customField.Type == CustomFieldType.Boolean && !bool.TryParse(cfValue.Value, out var _))
                    {
                        StockLog.InvalidCustomFieldValue(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), cfValue.Value, cfValue.CustomFieldId, customField.Type.ToString(), "SerializedItemInstanceCustomFieldValue, instance=" + entity.ItemId + "/" + entity.SerialNumber);
                        return Critical("CustomFieldValueInvalidForBooleanType");
                    }
                    if (!string.IsNullOrEmpty(cfValue.Value) && customField.Type == CustomFieldType.DateTime && !DateTimeOffset.TryParse(cfValue.Value, out var _))
                    {
                        StockLog.InvalidCustomFieldValue(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), cfValue.Value, cfValue.CustomFieldId, customField.Type.ToString(), "SerializedItemInstanceCustomFieldValue, instance=" + entity.ItemId + "/" + entity.SerialNumber);
                        return Critical("CustomFieldValueInvalidForDateType");
                    }
                    // A list value must equal an item's Id, not its Name. The error passes the
                    // allowed names, so items named Red and Blue give %VALID_VALUES% as "Red,
                    // Blue".
                    if (!string.IsNullOrEmpty(cfValue.Value) && customField.Type == CustomFieldType.List && !listItems[customField.Id].Any(x => x.Id == cfValue.Value))
                    {
                        StockLog.InvalidCustomFieldValue(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), cfValue.Value, cfValue.CustomFieldId, customField.Type.ToString(), "SerializedItemInstanceCustomFieldValue, instance=" + entity.ItemId + "/" + entity.SerialNumber);
                        return Critical("CustomFieldValueInvalidForListType", new Dictionary<string, string> { { "%VALID_VALUES%", String.Join(", ", listItems[customField.Id].Select(x => x.Name)) } });
                    }
                }
            }

            // Catches mandatory fields that are absent from CustomFieldValues altogether, which
            // the loop above cannot see because it only visits supplied values. A null collection
            // fails on the first mandatory field.
            foreach (var mandatoryField in customFieldsOfSerializedInstances.Where(x => x.Value.IsMandatory).Select(x => x.Value))
            {
                if (entity.CustomFieldValues?.Any(x => x.CustomFieldId == mandatoryField.Id && !String.IsNullOrWhiteSpace(x.Value)) != true)
                {
                    StockLog.CustomFieldValueIsMandatory(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), mandatoryField.Id, "SerializedItemInstanceCustomFieldValue, instance=" + entity.ItemId + "/" + entity.SerialNumber);
                    return Critical("CustomFieldValueIsMandatory");
                }
            }

            return Ok();
        }

        /// <summary>
        /// Returns Ok for any batch without inspecting the updates.
        /// </summary>
        public EntityValidationResult ValidateUpdateStatusMany(IEnumerable<SerializedItemInstanceUpdateStatus> updates)
        {
            return Ok();
        }
    }
}
