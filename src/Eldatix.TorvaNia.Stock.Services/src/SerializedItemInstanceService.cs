/*
 * Maintains serialized item instances together with their custom field values, attached documents
 * and usage cost bookings. Add and Update take the custom field values off the instance and let
 * the inherited administration service store the instance. They then reconcile those values
 * against the custom field value repository. Delete removes the instance's documents first and
 * stops if that fails. When a daily use copy shows a scrapped hourly item back in service, a
 * negative usage cost event built from its latest pick is inserted before the inherited update
 * decision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Administration;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class SerializedItemInstanceService : AdministrationStockEntityService<
        SerializedItemInstance,
        DailyUseSerializedItemInstance>, ISerializedItemInstanceService
    {
        /// <summary>
        /// Source of the latest pick event that a reversing usage cost event is copied from.
        /// </summary>
        private readonly IPickEventService _pickEventService;
        private readonly IUsageCostEventService _usageCostEventService;
        /// <summary>
        /// Used by Delete to find and remove the documents that belong to an instance.
        /// </summary>
        private readonly ISerializedItemDocumentService _serializedItemDocumentService;
        /// <summary>
        /// Custom field values are stored through this repository, apart from the instance itself.
        /// </summary>
        private readonly ISerializedItemInstanceCustomFieldValueRepository _customFieldValueRepository;

        public SerializedItemInstanceService(ISerializedItemInstanceRepository repository,
            IPickEventService pickEventService, IUsageCostEventService usageCostEventService, 
            ISerializedItemDocumentService serializedItemDocumentService, 
            ISerializedItemInstanceCustomFieldValueRepository customFieldValueRepository, ObjectCopier copier)
            : base(repository, copier)
        {
            _pickEventService = pickEventService;
            _usageCostEventService = usageCostEventService;
            _serializedItemDocumentService = serializedItemDocumentService;
            _customFieldValueRepository = customFieldValueRepository;
        }

        /// <summary>
        /// The Id is filled before values are collected, so values without an instance id are
        /// stamped with the new one.
        /// </summary>
        public override void Add(SerializedItemInstance item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }

            var customFieldValues = CollectCustomFieldValues(item);
            // The values were detached from the item just above, so the base add stores the
            // instance without them; they are written afterwards under its Id.
            base.Add(item);
            AddOrUpdateCustomFieldValues(customFieldValues, item.Id);
        }

        public override bool Update(SerializedItemInstance item, string id)
        {
            var customFieldValues = CollectCustomFieldValues(item);
            var updated = base.Update(item, id);

            // Values are reconciled only when the base update reports success; otherwise the
            // collected values are dropped.
            if (updated)
            {
                AddOrUpdateCustomFieldValues(customFieldValues, id);
            }
            return updated;
        }

        protected override void CopyProperties(SerializedItemInstance source, SerializedItemInstance target)
        {
            base.CopyProperties(source, target);

            // A source with no StockLocationId also clears the internal location id, so no stale
            // internal id is left behind; otherwise the source's internal id is taken.
            target.StockLocationInternalId = source.StockLocationId == null ? (int?)null : source.StockLocationInternalId;
        }

        public override bool Delete(string id)
        {
            var serializedItemDocuments = _serializedItemDocumentService.Get().Where(x => x.SerializedItemInstanceId == id).ToArray();
            // If the related documents cannot all be deleted, the instance is kept and false is
            // returned.
            if (!DeleteRelatedEntities(serializedItemDocuments, _serializedItemDocumentService))
            {
                return false;
            }
            return base.Delete(id);
        }

        public override bool ShouldUpdateExistingFromDailyUseEntity(SerializedItemInstance entity, DailyUseSerializedItemInstance dailyUseEntity)
        {
            // A stored instance that was scrapped comes back unscrapped, with no last pick and no
            // auto scrap date, for an hourly costed item: book the counter usage cost. The base
            // decision still applies afterwards.
            if (entity.InstanceStatus == SerializedInstanceStatus.Scrapped
                && dailyUseEntity.InstanceStatus != SerializedInstanceStatus.Scrapped
                && dailyUseEntity.LastPick == null
                && dailyUseEntity.AutoScrapDate == null
                && entity.Item.UsageCost?.Structure == UsageCostStructure.Hourly)
            {
                CancelScrapUsageCostEvent(entity);
                StockEventSource.AdministrationLog.UsageCostsOfAutomaticallyScrappedItemHasBeenReverted(entity);
            }

            // The reversal above is booked and logged whatever the base decision returns.
            return base.ShouldUpdateExistingFromDailyUseEntity(entity, dailyUseEntity);
        }

        /// <summary>
        /// Stamps item.Id on each value that lacks an instance id, returns the values in a new list
        /// and sets the item's collection to null; a null or empty collection gives an empty list.
        /// </summary>
        private List<SerializedItemInstanceCustomFieldValue> CollectCustomFieldValues(SerializedItemInstance item)
        {
            var customFieldValues = new List<SerializedItemInstanceCustomFieldValue>();

            if (item.CustomFieldValues?.Any() ?? false)
            {
                foreach (var customFieldValue in item.CustomFieldValues)
                {
                    customFieldValue.SerializedItemInstanceId = string.IsNullOrEmpty(customFieldValue.SerializedItemInstanceId)
                        ? item.Id : customFieldValue.SerializedItemInstanceId;
                }

                customFieldValues.AddRange(item.CustomFieldValues);
            }

            item.CustomFieldValues = null;
            return customFieldValues;
        }

        private void AddOrUpdateCustomFieldValues(ICollection<SerializedItemInstanceCustomFieldValue> customFieldValues, string instanceId)
        {
            var existingCustomFieldValues = _customFieldValueRepository.Get()
                .Where(x => x.SerializedItemInstanceId == instanceId).ToList();

            if (customFieldValues != null && customFieldValues.Any())
            {
                foreach (var value in customFieldValues)
                {
                    // A blank value is neither added nor matched, so a stored value for that field
                    // stays in the list and is deleted below; sending an empty value therefore
                    // removes it.
                    if (string.IsNullOrWhiteSpace(value.Value))
                    {
                        continue;
                    }

                    // Values are matched by custom field and by the incoming value's own instance
                    // id.
                    var existingCustomFieldValue = existingCustomFieldValues.FirstOrDefault(x =>
                        x.CustomFieldId == value.CustomFieldId && x.SerializedItemInstanceId == value.SerializedItemInstanceId);
                    if (existingCustomFieldValue != null)
                    {
                        //check if same value
                        if (existingCustomFieldValue.Value != value.Value)
                        {
                            existingCustomFieldValue.Value = value.Value;
                            _customFieldValueRepository.Update(existingCustomFieldValue, existingCustomFieldValue.Id);
                        }

                        // Matched values leave the list, so only stored values with no incoming
                        // counterpart remain for deletion.
                        existingCustomFieldValues.Remove(existingCustomFieldValue);
                    }
                    else
                    {
                        _customFieldValueRepository.Add(value);
                    }
                }
            }

            // remove deleted CustomFieldValues that were not received from client
            foreach (var removedCustomFieldValue in existingCustomFieldValues)
            {
                // When no values came in at all, every stored value of the instance is deleted
                // here.
                _customFieldValueRepository.Delete(removedCustomFieldValue);
            }
        }

        private void CancelScrapUsageCostEvent(SerializedItemInstance entity)
        {
            // Without a pick event nothing is booked; FindPickEvent has already logged the miss.
            var pickEvent = FindPickEvent(entity);
            if (pickEvent != null)
            {
                var usageCostEvent = new UsageCostEvent();
                // The pick's properties form the basis of the event, and the assignments after
                // this overwrite the copied values.
                Copier.CopyProperties(pickEvent, usageCostEvent);
                usageCostEvent.Id = Guid.NewGuid().ToString();
                usageCostEvent.Type = EventType.UsageCost;
                usageCostEvent.TimeStamp = DateTimeOffset.UtcNow;
                usageCostEvent.Quantity = 1;

                // Both dates are read from the stored instance, because the caller runs this only
                // when the incoming copy has them null.
                var hoursSinceLastPick = entity.AutoScrapDate.Value - entity.LastPick.Value;
                // Hours from last pick to auto scrap, times the hourly rate, negated: 08:00 to
                // 14:30 is 6.5 hours, and at 4 per hour the event carries -26.
                usageCostEvent.UsageCost = (decimal)hoursSinceLastPick.TotalHours * entity.Item.CostPerHour().Value * decimal.MinusOne;

                _usageCostEventService.Insert(usageCostEvent);
            }
        }

        private PickEvent FindPickEvent(SerializedItemInstance instance)
        {
            // Takes the most recent pick for the same item and serial number.
            var pickEvent = _pickEventService.Get()
                .Where(x => x.ItemId == instance.ItemId && x.SerialNumber == instance.SerialNumber)
                .OrderByDescending(x => x.TimeStamp)
                .AsEnumerable().FirstOrDefault();

            if (pickEvent == null)
            {
                StockEventSource.AdministrationLog.UnableToFindPickForCancelingAutoScrappedUsageCost(instance);
            }

            return pickEvent;
        }
    }
}
