/*
 * Builds administration list views of the item relations on a pick list, and changes how the
 * inherited pick-list item relation service adds, updates and deletes them. GetListView loads one
 * pick list's relations and keeps only those whose item the current thread principal may read with
 * "Get". It then loads item fields, translations and custom field values for the remaining item
 * ids and joins them in memory into PickListItemListView objects. Add and Update set
 * PickedQuantity before handing off to the base class, and DeleteForPickList removes a pick list's
 * relations one id at a time.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class
        AdministrationPickListItemRelationService : PickListItemRelationService,
            IAdministrationPickListItemRelationService
    {
        /// <summary>
        /// Holds the same repository instance that the constructor passes to the base class, which
        /// the base class exposes as Repository.
        /// </summary>
        private readonly IPickListItemRelationRepository _itemRelationRepository;

        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCustomFieldValueRepository _itemCustomFieldValueRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IAccessControlProvider _accessControlProvider;

        public AdministrationPickListItemRelationService(IPickListItemRelationRepository repository,
            IItemRepository itemRepository,
            IItemTranslationRepository itemTranslationRepository,
            IItemCustomFieldValueRepository itemCustomFieldValueRepository, IAccessControlProvider accessControlProvider,ObjectCopier copier)
            : base(repository, copier)
        {
            _itemRepository = itemRepository;
            _itemRelationRepository = repository;

            _itemTranslationRepository = itemTranslationRepository;
            _itemCustomFieldValueRepository = itemCustomFieldValueRepository;
            _accessControlProvider = accessControlProvider;
        }

        public IQueryable<PickListItemListView> GetListView(string pickListId)
        {
            // The PickListId filter runs in the query, but AsEnumerable moves the access check
            // into memory, where it runs once per relation. ToArray materialises the result so
            // later steps do not repeat those checks.
            var data = _itemRelationRepository.Get().Where(x => x.PickListId == pickListId).AsEnumerable()
                .Where(x => _accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Item", "Get", x.ItemId)).Select(x =>
                    new
                    {
                        x.Id,
                        x.PickListId,
                        x.QuantityForPick,
                        x.PickedQuantity,
                        x.ItemId,
                        x.Version
                    }).ToArray();

            // A HashSet keeps each item id once, even when several relations point to the same
            // item.
            var itemIds = new HashSet<string>(data.Select(x => x.ItemId));

            var itemQuery = _itemRepository.Get().AsNoTracking();
            // With 1000 or more distinct ids, no id filter is applied and every item row is
            // loaded. For example, 1200 ids load the whole item table, and the dictionary lookups
            // later use only the matching entries.
            if (itemIds.Count < 1000)
            {
                //Contains max supported values 1000
                itemQuery = itemQuery.Where(x => itemIds.Contains(x.Id));
            }

            // Keyed by item id, so each relation finds its item data in constant time.
            var item = itemQuery
                .Select(x => new
                {
                    x.Id,
                    x.Name,
                    x.ExternalId,
                    x.Type,
                    x.PackageQuantity,
                    x.CategoryId,
                    x.VendorItem.VendorId,
                    x.ManufacturerItem.ManufacturerId
                })
                .ToDictionary(x => x.Id);

            var locale = Thread.CurrentPrincipal.GetLocale();
            // Rows for both the user's locale and "Default" are loaded, so a fallback is possible
            // later. The anonymous-type key compares ItemId and CultureCode by value.
            var itemTranslation = _itemTranslationRepository.Get()
                .AsNoTracking()
                .Where(t => t.TranslationEntry.CultureCode == locale ||
                            t.TranslationEntry.CultureCode == "Default")
                .Filter(itemIds, x => itemIds.Contains(x.ItemId),
                    x => new
                    {
                        x.ItemId,
                        x.TranslationEntry.CultureCode,
                        x.TranslationEntry.Translation
                    }, x => itemIds.Contains(x.ItemId))
                .ToLookup(t => new
                {
                    t.ItemId,
                    t.CultureCode
                }, t => t.Translation);


            // Grouped by item id, so an item with several custom fields yields all of its values
            // together.
            var customFieldValues = _itemCustomFieldValueRepository.Get()
                .AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId),
                    x => new
                    {
                        x.ItemId,
                        x.CustomFieldId,
                        x.Value
                    }, x => itemIds.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => new CustomFieldValueView
                {
                    CustomFieldId = x.CustomFieldId,
                    Value = x.Value
                });

            // The projection runs over the in-memory array. AsQueryable only wraps the result, so
            // any operators a caller adds also run in memory.
            return data.Select(x =>
            {
                // If the item is not in the dictionary, itemData stays null, the item fields
                // become null and ItemType falls back to its default value.
                item.TryGetValue(x.ItemId, out var itemData);
                // A lookup returns an empty sequence for a missing key, so FirstOrDefault gives
                // null and the "Default" text is used. For example, with locale "de" and only a
                // Default row, the Default translation is returned.
                var itemDescription = itemTranslation[new
                {
                    x.ItemId,
                    CultureCode = locale
                }]?.FirstOrDefault() ?? itemTranslation[new
                {
                    x.ItemId,
                    CultureCode = "Default"
                }]?.FirstOrDefault();

                var pickListItemListView = new PickListItemListView
                {
                    Id = x.Id,
                    PickListId = x.PickListId,
                    QuantityForPick = x.QuantityForPick,
                    PickedQuantity = x.PickedQuantity,
                    Version = x.Version,
                    ItemId = x.ItemId,
                    ItemName = itemData?.Name,
                    ItemExternalId = itemData?.ExternalId,
                    ItemDescription = itemDescription,
                    ItemType = itemData?.Type ?? default(ItemType),
                    CategoryId = itemData?.CategoryId,
                    PackageQuantity = itemData?.PackageQuantity,
                    ManufacturerId = itemData?.ManufacturerId,
                    VendorId = itemData?.VendorId,
                };
                // Each view gets its own list, and an item with no custom field values gets an
                // empty list.
                var customFields = new List<CustomFieldValueView>();
                customFields.AddRange(customFieldValues[x.ItemId] ?? Array.Empty<CustomFieldValueView>());
                pickListItemListView.CustomFieldValues = customFields;
                return pickListItemListView;
            }).AsQueryable();
        }

        /// <summary>
        /// Gives the relation a new GUID string as its Id when none is set, and turns a null
        /// PickedQuantity into 0 before the base class adds it.
        /// </summary>
        public override void Add(PickListItemRelation item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }

            item.PickedQuantity = item.PickedQuantity ?? default(int);
            base.Add(item);
        }

        /// <summary>
        /// Replaces the incoming PickedQuantity with the stored value, so this update path cannot
        /// change it, and a stored null becomes 0. Single throws if no relation has the given id.
        /// </summary>
        protected override bool Update(PickListItemRelation item, string id, string[] properties)
        {
            item.PickedQuantity = Repository.Get().Where(x => x.Id == id).Select(x => x.PickedQuantity).Single() ??
                                  default(int);
            return base.Update(item, id, properties);
        }

        /// <summary>
        /// Copies only QuantityForPick onto the relation. Nothing is saved here.
        /// </summary>
        public void UpdateFromMassUpdate(PickListItemRelation item, PickListItemRelationMassUpdate massUpdate)
        {
            item.QuantityForPick = massUpdate.QuantityForPick;
        }

        public void DeleteForPickList(string pickListId)
        {
            // The ids are read into a list before any deletion, so the query is not enumerated
            // while rows are being removed. Each id is then deleted by its own repository call.
            var ids = Repository.Get().Where(x => x.PickListId == pickListId).Select(x => x.Id).ToList();
            foreach (var id in ids)
            {
                Repository.Delete(id);
            }
        }
    }
}
