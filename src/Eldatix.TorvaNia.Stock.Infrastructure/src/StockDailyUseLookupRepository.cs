/*
 * Supplies the daily-use side with its lookups. These are fixed rule and status subsets held in
 * static fields, lookups made from enums, and an item identification lookup. That lookup appends
 * the item custom fields from the custom field repository to the enum values. Because it needs the
 * repository, it is built lazily on the first Get and then reused for the life of the instance.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Infrastructure
{
    public class StockDailyUseLookupRepository : LookupRepository
    {
        /// <summary>
        /// Picking offers only the first three assignment rules. BestPhysicalFit and the combined
        /// rule appear only in AssignmentRule.
        /// </summary>
        private static readonly Lookup PickRule = new Lookup()
        {
            Id = "PickRule",
            Values = new[]
            {
                LocationAssignmentRule.FirstAvailablePhysicalFit.ToString(),
                LocationAssignmentRule.ReservedLocation.ToString(),
                LocationAssignmentRule.QuantityDrivenLocation.ToString()
            }
        };

        private static readonly Lookup AssignmentRule = new Lookup()
        {
            Id = "LocationAssignmentRule",
            Values = new[]
            {
                LocationAssignmentRule.FirstAvailablePhysicalFit.ToString(),
                LocationAssignmentRule.ReservedLocation.ToString(),
                LocationAssignmentRule.QuantityDrivenLocation.ToString(),
                LocationAssignmentRule.BestPhysicalFit.ToString(),
                LocationAssignmentRule.FirstAvailablePhysicalAndQuantityDrivenLocation.ToString()
            }
        };

        /// <summary>
        /// Must stay below AssignmentRule, because static initializers run in textual order and it
        /// reads AssignmentRule.Values. Example: the five rules minus
        /// FirstAvailablePhysicalAndQuantityDrivenLocation leave four.
        /// </summary>
        private static readonly Lookup DurableAssignmentRule = new Lookup()
        {
            Id = "DurableLocationAssignmentRule",
            Values = AssignmentRule.Values.Where(x => x != LocationAssignmentRule.FirstAvailablePhysicalAndQuantityDrivenLocation.ToString()).ToArray()
        };

        /// <summary>
        /// Public, unlike the other lookups here. It lists four SerializedInstanceStatus values for
        /// placement, while Get also returns the full enum lookup.
        /// </summary>
        public static readonly Lookup PlacementSerializedInstanceStatus = new Lookup()
        {
            Id = "PlacementSerializedInstanceStatus",
            Values = new[]
            {
                SerializedInstanceStatus.Unknown.ToString(),
                SerializedInstanceStatus.OnStock.ToString(),
                SerializedInstanceStatus.IssuedOrBooked.ToString(),
                SerializedInstanceStatus.WaitingForMissingData.ToString()
            }
        };

        /// <summary>
        /// Same id and values as the administration repository's cost allocation lookup, kept as a
        /// separate copy.
        /// </summary>
        private static readonly Lookup CostAllocationStepsLookup = new Lookup()
        {
            Id = "CostAllocationStep",
            Values = new[]
            {
                "Component",
                "Department",
                "Machine",
                "Operation",
                "Order",
                "Organization",
                "Production cell",
                "Project",
                "Site",
                "Work order"
            }
        };

        private readonly Lazy<Lookup> DailyUseItemIdentificationLookup;

        public StockDailyUseLookupRepository(ICustomFieldRepository customFieldRepository)
        {
            // The Lazy runs the custom field query at most once per instance, on the first Get.
            // Custom fields added later are not seen by that instance. The default Lazy mode lets
            // only one thread run the factory.
            DailyUseItemIdentificationLookup = new Lazy<Lookup>(() =>
            {
                var dailyUseItemIdentification = FromEnum<Lookups.DailyUseItemIdentification>();
                return new Lookup()
                {
                    Id = dailyUseItemIdentification.Id,
                    Values = dailyUseItemIdentification.Values
                    .Concat(customFieldRepository.Get().Where(x => x.Entity == Domain.Model.Lookups.CustomFieldEntity.Item).ToArray().Select(x => CustomFieldsExtensions.CustomField(x.Id))).ToArray()
                };
            });
        }

        /// <summary>
        /// Each call returns a new array, but the static lookups and the lazily built
        /// identification lookup are the same instances across calls.
        /// </summary>
        public override IQueryable<Lookup> Get()
        {
            return new[]
            {
                AssignmentRule,
                DurableAssignmentRule,
                PickRule,
                FromEnum<ItemActionType>(),
                FromEnum<StockLocationStatus>(),
                DailyUseItemIdentificationLookup.Value,
                FromEnum<ItemType>(),
                FromEnum<PickAvailabilityState>(),
                FromEnum<SerializedInstanceStatus>(),
                PlacementSerializedInstanceStatus,
                FromEnum<DocumentType>(),
                FromEnum<ReferenceType>(),
                CostAllocationStepsLookup,
                FromEnum<ToolLifeUnit>()
            }.AsQueryable();
        }
    }
}
