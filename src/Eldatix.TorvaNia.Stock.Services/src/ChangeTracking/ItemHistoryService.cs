using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Domain.Services.Tracking;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Eldatix.TorvaNia.Stock.Contracts.ChangeTracking;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ChangeTracking
{
    /// <summary>
    /// Service for tracking the changes made on Item entities and related entities
    /// </summary>
    public abstract class ItemHistoryService : ChangeTrackingEntryService, IItemHistoryService
    {
        /// <summary>
        /// The keys of this dictionary (property names) are those that are
        /// part of an aggregated value, e.g. `TimePeriod` consists of 
        /// `TimePeriod.Value` and `TimePeriod.Units`. The values contain 
        /// the aggregate names that will replace the individual properties 
        /// names when the property is covered by a key in the dictionary.
        /// </summary>
        private static readonly Dictionary<string, string> AggregatedStateDifferences = new Dictionary<string, string>
        {
            // Item
            {"LoanTime.MaxAllowedTime.Value", "LoanTime.MaxAllowedTime"},
            {"LoanTime.MaxAllowedTime.Units", "LoanTime.MaxAllowedTime"},
            {"LoanTime.TimePeriodForTriggeringAutoScrap.Value", "LoanTime.TimePeriodForTriggeringAutoScrap"},
            {"LoanTime.TimePeriodForTriggeringAutoScrap.Units", "LoanTime.TimePeriodForTriggeringAutoScrap"},
            {"UsageCost.TimePeriod.Value", "UsageCost.TimePeriod"},
            {"UsageCost.TimePeriod.Units", "UsageCost.TimePeriod"},
            // VendorItem
            {"VendorItem.LeadTime.Value", "VendorItem.LeadTime"},
            {"VendorItem.LeadTime.Units", "VendorItem.LeadTime"},
            // ServiceCalibration
            {"ServiceCalibration.LeadTime.Value", "ServiceCalibration.LeadTime"},
            {"ServiceCalibration.LeadTime.Units", "ServiceCalibration.LeadTime"},
            {"ServiceCalibration.TimeAfterFirstUse.Value", "ServiceCalibration.TimeAfterFirstUse"},
            {"ServiceCalibration.TimeAfterFirstUse.Units", "ServiceCalibration.TimeAfterFirstUse"}
        };

        /// <summary>
        /// These paths are dropped for every entity type, and this happens before the base
        /// implementation sees the differences.
        /// </summary>
        private static readonly HashSet<string> ExcludedItemStateDifferenceProperties = new HashSet<string>
        {
            "SafetyStock",
            "IsDeleted",
            "CatalogId",
            "ItemId",
            // ServiceCalibration
            "ServiceCalibration.IsDeleted"
        };

        /// <summary>
        /// These extra paths are dropped only for entries whose EntityType is
        /// "ItemLocationAssignment".
        /// </summary>
        private static readonly HashSet<string> LocationAssignmentExcludedProperties = new HashSet<string>
        {
            "Quantity",
            "LastInventory",
            "LastRestock",
            "ChangeReason",
            "LotNumber"
        };

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="nonSqlClientFactory">Client factory</param>
        public ItemHistoryService(INonSqlClientFactory nonSqlClientFactory) : base(nonSqlClientFactory)
        {
        }

        /// <summary>
        /// Gets the list of the history view of an item entity
        /// </summary>
        /// <param name="itemId">Id of the item entity</param>
        /// <returns>Collection of the Item History information viewable by the client</returns>
        public IReadOnlyCollection<ItemHistoryListView> GetList(string itemId)
        {
            // Item History
            var itemHistory = Get().Where(x => x.EntityType == nameof(Item)).Where(x => x.EntityId == itemId).ToArray();

            // Documents History where the owner is the related Item
            var documentsHistory = GetHistoryOfRelatedEntity<Document>(itemId);

            // Translation History
            var itemTranslationHistory = GetHistoryOfRelatedEntity<ItemTranslation>(itemId);

            // SpareParts History
            var sparePartsHistory = GetHistoryOfRelatedEntity<SparePartRelation>(itemId);

            // Assembly Items History
            var assemblyItemHistory = GetHistoryOfRelatedEntity<AssemblyItemRelation>(itemId);

            // Locations History
            var locationAssignmentHistory = GetHistoryOfRelatedEntity<ItemLocationAssignment>(itemId);

            // Devices History
            var deviceAssignmentHistory = GetHistoryOfRelatedEntity<ItemDeviceAssignment>(itemId);

            // The result keeps this concatenation order: item entries first, then each related
            // type in turn, with no sorting by time. Entries whose Changes end up empty are
            // dropped, so a change that touches only excluded properties produces no row.
            return itemHistory
                .Cast<ChangeTrackingEntry>()
                .Concat(documentsHistory)
                .Concat(itemTranslationHistory)
                .Concat(sparePartsHistory)
                .Concat(assemblyItemHistory)
                .Concat(deviceAssignmentHistory)
                .Concat(locationAssignmentHistory)
                .Select(x =>
                {
                    // Changes is computed once per entry here, and the Where below filters on it.
                    var newEntry = new ItemHistoryListView
                    {
                        Id = x.Id,
                        EntityType = x.EntityType,
                        Operation = x.Operation,
                        UserName = x.ChangedBy,
                        TimeStamp = x.TimeStamp,
                        Changes = GetStateDifferences(x)
                    };
                    return newEntry;
                })
                .Where(x => x.Changes.Any()).ToArray();
        }

        /// <summary>
        /// Getting a list of history of the related entity against the owner of the entity
        /// </summary>
        /// <typeparam name="T">Related entity to the item</typeparam>
        /// <param name="id">the id of the Item</param>
        protected abstract ChangeTrackingEntry[] GetHistoryOfRelatedEntity<T>(string id);

        /// <summary>
        /// Removes the excluded properties from the differences and replaces
        /// the parts of aggregated values with the aggregate names.
        /// </summary>
        protected override IEnumerable<string> UpdateStateDifferences(ChangeTrackingEntry entry,
            IEnumerable<string> differences)
        {
            // Get only selected properties of `NewState` (not needed in `InitialState`),
            // these are just general properties which are not only related to the item
            differences = differences.Where(x => !ExcludedItemStateDifferenceProperties.Contains(x));
            // The type name is compared as a literal string, so this filter depends on the stored
            // EntityType text matching exactly.
            if (entry.EntityType == "ItemLocationAssignment")
            {
                differences = differences.Where(x => !LocationAssignmentExcludedProperties.Contains(x));
            }

            // A set is used so that the Value and Units parts of one aggregate collapse into a
            // single name. For example, {"UsageCost.TimePeriod.Value",
            // "UsageCost.TimePeriod.Units"} becomes {"UsageCost.TimePeriod"}.
            var aggregatedDifferences = new HashSet<string>(base.UpdateStateDifferences(entry, differences));

            // Replace aggregatable properties with the aggregate name
            foreach (var aggregatablePropertyPath in aggregatedDifferences.ToArray())
            {
                // The loop walks a ToArray snapshot because the set is changed inside it.
                // Aggregate names added here are not keys themselves, so they are never replaced
                // again.
                if (AggregatedStateDifferences.ContainsKey(aggregatablePropertyPath))
                {
                    aggregatedDifferences.Remove(aggregatablePropertyPath);
                    // Add does nothing when the aggregate name is already present, so a changed
                    // pair yields one entry.
                    aggregatedDifferences.Add(AggregatedStateDifferences[aggregatablePropertyPath]);
                }
            }

            // The returned set has no defined order.
            return aggregatedDifferences;
        }
    }
}
