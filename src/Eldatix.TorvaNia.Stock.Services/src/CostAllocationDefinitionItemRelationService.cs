/*
 * Manages links between cost allocation instances and items. It adds single links, adds a batch of
 * links while skipping instance and item pairs that already exist, and builds a flat view list of
 * one instance's items. Both adding paths go through the overridden Add, which assigns a GUID Id
 * before the base Add; the base is built with the materialize-cost-allocations handler. The list
 * view runs one projection query for the relations, then separate queries for translations and
 * custom field values, and joins them in memory by item Id.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CostAllocationDefinitionItemRelationService :
        StockEntityService<CostAllocationInstanceItemRelation>,
        ICostAllocationInstanceItemRelationService
    {
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCustomFieldValueRepository _customFieldValueRepository;

        public CostAllocationDefinitionItemRelationService(ICostAllocationDefinitionItemRelationRepository repository,
            IItemTranslationRepository itemTranslationRepository,
            IItemCustomFieldValueRepository customFieldValueRepository,
            ObjectCopier copier,
            IMaterializeCostAllocationsHandler materializeCostAllocationsHandler)
            : base(repository, copier, materializeCostAllocationsHandler)
        {
            _itemTranslationRepository = itemTranslationRepository;
            _customFieldValueRepository = customFieldValueRepository;
        }

        /// <summary>
        /// Every new relation, including those created by AddOrIgnore, gets a GUID string Id here
        /// when its Id is null or empty.
        /// </summary>
        public override void Add(CostAllocationInstanceItemRelation relation)
        {
            if (string.IsNullOrEmpty(relation.Id))
            {
                relation.Id = Guid.NewGuid().ToString();
            }

            base.Add(relation);
        }

        /// <summary>
        /// Returns a deferred query over only the relations added by this call, so pairs that
        /// already existed are left out. Example: entityIds {A, B} where B is already linked to the
        /// instance gives a query holding just the new A relation.
        /// </summary>
        public IQueryable<CostAllocationInstanceItemRelation> AddOrIgnore(string instanceId, string[] entityIds)
        {
            var ids = new HashSet<string>();

            foreach (var entityId in entityIds)
            {
                // Looks for an existing relation for this instance and item; when none is found,
                // an unsaved relation without an Id is built.
                var instanceItem = Get().FirstOrDefault(x => x.CostAllocationInstanceId == instanceId && x.ItemId == entityId) ??
                                   new CostAllocationInstanceItemRelation
                                   {
                                       ItemId = entityId,
                                       CostAllocationInstanceId = instanceId
                                   };

                // Only the newly built object has no Id at this point, so relations found by the
                // lookup are skipped.
                if (string.IsNullOrEmpty(instanceItem.Id))
                {
                    Add(instanceItem);
                    // The Id is read after Add because Add is where the GUID is assigned.
                    ids.Add(instanceItem.Id);
                }
            }

            // Evaluated only when the caller enumerates it; with an empty ids set it yields no
            // rows.
            var newInstances = Get().Where(x => ids.Contains(x.Id));
            return newInstances;
        }

        public IReadOnlyCollection<CostAllocationInstanceItemRelationView> GetItemRelationsList(
            string costAllocationInstanceId)
        {
            var relations = Repository.Get()
                .Where(x => x.CostAllocationInstanceId == costAllocationInstanceId);

            // Projects the needed relation and item columns, including navigation properties, then
            // materializes them with ToArray so the following queries work on a fixed set of item
            // Ids.
            var items = relations.Select(
                x => new
                {
                    x.Id,
                    x.ItemId,
                    x.CostAllocationInstanceId,
                    x.Item.PackageQuantity,
                    x.Item.Name,
                    x.Item.ExternalId,
                    x.Item.Type,
                    x.Item.CategoryId,
                    x.Item.VendorItem.VendorId,
                    x.Item.ManufacturerItem.ManufacturerId
                })
                .ToArray();


            // Get item translations
            var itemIds = new HashSet<string>(items.Select(x => x.ItemId));
            // Translations are loaded for the current principal's locale and for the "Default"
            // culture, which serves as the fallback.
            var locale = Thread.CurrentPrincipal.GetLocale();
            // Keyed by item and culture. A missing key gives an empty sequence, so FirstOrDefault
            // returns null and the description falls back to "Default", then to null. Example:
            // with locale fr, an item that has both fr and "Default" entries shows the fr text.
            var translations = _itemTranslationRepository.Get()
                .AsNoTracking()
                .Where(t => itemIds.Contains(t.ItemId) && (t.TranslationEntry.CultureCode == locale ||
                                                           t.TranslationEntry.CultureCode == "Default"))
                .Select(t => new
                {
                    t.ItemId,
                    t.TranslationEntry.CultureCode,
                    t.TranslationEntry.Translation
                })
                .ToLookup(t => new
                    {
                        t.ItemId,
                        CultureCode = t.CultureCode
                    },
                    t => t.Translation);

            // Custom field values for the same items are grouped by item Id; an item with no
            // values gets an empty list in its view.
            var itemCustomFields = _customFieldValueRepository.Get().AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new
                {
                    x.ItemId,
                    x.CustomFieldId,
                    x.Value
                },
                x => itemIds.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => new CustomFieldValueView
                {
                    CustomFieldId = x.CustomFieldId,
                    Value = x.Value
                });

            // Builds one view per relation in memory, in the order the relation query returned
            // them.
            var result = items
                .Select(x => new CostAllocationInstanceItemRelationView
                {
                    Id = x.Id,
                    CostAllocationInstanceId = x.CostAllocationInstanceId,
                    ItemId = x.ItemId,
                    ItemName = x.Name,
                    ItemExternalId = x.ExternalId,
                    ItemType = x.Type,
                    ItemDescription = translations[new { x.ItemId, CultureCode = locale }].FirstOrDefault() ??
                                      translations[new { x.ItemId, CultureCode = "Default" }].FirstOrDefault(),
                    PackageQuantity = x.PackageQuantity,
                    CategoryId = x.CategoryId,
                    VendorId = x.VendorId,
                    ManufacturerId = x.ManufacturerId,
                    CustomFieldValues = itemCustomFields[x.ItemId].Select(c => new CustomFieldValueView
                    {
                        CustomFieldId = c.CustomFieldId,
                        Value = c.Value
                    }).ToList()
                })
                .ToArray();

            return result;
        }
    }
}
