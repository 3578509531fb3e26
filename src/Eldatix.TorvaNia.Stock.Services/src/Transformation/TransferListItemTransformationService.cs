/*
 * Maps transfer list items between the client view (ClientTransferListItem) and the stored entity
 * (TransferListItem), in both directions. The single-item Transform builds an entity from client
 * data and, when a stored row with the same Id exists, copies server-side fields from it and
 * rebuilds the requested quantity from the quantities already picked or cancelled. The queryable
 * Transform groups stored rows by item and transfer list, bulk-loads items, translations, custom
 * field values and transfer lists into in-memory dictionaries and lookups, then emits client rows.
 * Serialized items get one client row per stored row, while all others get one aggregated row per
 * group. The result is an in-memory sequence wrapped as IQueryable, so any further query operators
 * run in memory rather than in the database.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Transformation;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Transformation
{
    public class TransferListItemTransformationService : ITransferListItemTransformationService
    {
        private readonly ITransferListItemRepository _repository;
        private readonly ITransferListRepository _transferListRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCustomFieldValueRepository _customFieldValueRepository;
        private readonly IItemRepository _itemRepository;

        /// <summary>
        /// The item repository serves both overloads, while the other four repositories are only
        /// read by the queryable overload.
        /// </summary>
        public TransferListItemTransformationService(ITransferListItemRepository repository, ITransferListRepository transferListRepository,
            IItemTranslationRepository itemTranslationRepository, IItemCustomFieldValueRepository customFieldValueRepository,
            IItemRepository itemRepository)
        {
            _repository = repository;
            _transferListRepository = transferListRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _customFieldValueRepository = customFieldValueRepository;
            _itemRepository = itemRepository;
        }

        public TransferListItem Transform(ClientTransferListItem clientEntity)
        {
            // For an item with no stored row, the requested quantity is simply the client's
            // quantity for transfer, and the server-side fields stay at their defaults.
            TransferListItem trasnferListItem = new TransferListItem()
            {
                Id = clientEntity.Id,
                TransferListId = clientEntity.TransferListId,
                ItemId = clientEntity.ItemId,
                SerialNumber = clientEntity.SerialNumber,
                RequestedQuantity = clientEntity.QuantityForTransfer

            };
            TransferListItem transferListItemFromDb = _repository.Get(clientEntity.Id); ;

            // This set includes the stored row itself, because it shares the same transfer list
            // and item. It is queried even when no stored row exists, in which case the result
            // goes unused.
            var allTransferListItemsOfTransferWithSameItem = _repository.Get().Where(x => x.TransferListId == clientEntity.TransferListId && x.ItemId == clientEntity.ItemId).ToArray();

            if (transferListItemFromDb != null)
            {
                trasnferListItem.InternalId = transferListItemFromDb.InternalId;
                trasnferListItem.CustomerId = transferListItemFromDb.CustomerId;
                trasnferListItem.IsDeleted = transferListItemFromDb.IsDeleted;
                // Version comes from the client, whereas the other copied fields come from the
                // stored row.
                trasnferListItem.Version = clientEntity.Version;
                trasnferListItem.TransferListInternalId = transferListItemFromDb.TransferListInternalId;
                // This mirrors the read side, where quantity for transfer equals requested minus
                // picked minus cancelled. For example, if the client sends 5 and two rows for this
                // item have picked 3 with cancelled 1, and picked 2 with cancelled null, then
                // requested becomes 5 + 3 + 1 + 2 + 0 = 11.
                trasnferListItem.RequestedQuantity = clientEntity.QuantityForTransfer +
                    allTransferListItemsOfTransferWithSameItem.Sum(x => (x.PickedQuantity.GetValueOrDefault() + x.CancelledQuantity.GetValueOrDefault()));
                trasnferListItem.PickedQuantity = transferListItemFromDb.PickedQuantity;
                trasnferListItem.CancelledQuantity = transferListItemFromDb.CancelledQuantity;
                trasnferListItem.RestockedQuantity = transferListItemFromDb.RestockedQuantity;



            }


            // Picked, cancelled and restocked quantities are always taken from storage, never from
            // the client.
            return trasnferListItem;
        }

        public IQueryable<ClientTransferListItem> Transform(IQueryable<TransferListItem> entities)
        {
            // AsEnumerable pulls every row into memory before grouping. The anonymous-type key
            // compares by value, so each item and transfer list pair forms exactly one group.
            var transferListItemsGroupByItemAndTransfer = entities.AsEnumerable().GroupBy(entity => new { entity.ItemId, entity.TransferListId }).ToList();
            var itemIds = new HashSet<string>();
            var transferListIds = new HashSet<string>();
            foreach (var grouping in transferListItemsGroupByItemAndTransfer)
            {
                itemIds.Add(grouping.Key.ItemId);
                transferListIds.Add(grouping.Key.TransferListId);
            }
            IQueryable<Item> itemFilter = _itemRepository.Get();
            // With 1000 or more distinct item ids, the Contains filter is dropped and every item
            // is loaded. The dictionary lookups below still pick out only the items needed.
            if (itemIds.Count < 1000)
            {
                itemFilter = itemFilter.Where(x => itemIds.Contains(x.Id));
            }

            // Only the columns used for the client rows are projected, and the results are keyed
            // by item Id for the per-group lookup.
            var items = itemFilter.Select(x => new { Id = x.Id, Name = x.Name, ExternalId = x.ExternalId, IsSerialized = x.IsSerialized, DispenseUnit = x.Units.DispenseUnit, Type = x.Type, PackageQuantity = x.PackageQuantity, CategoryId = x.CategoryId, VendorId = x.VendorItem.VendorId, ManufacturerId = x.ManufacturerItem.ManufacturerId })
                            .ToDictionary(x => x.Id);
            var locale = System.Threading.Thread.CurrentPrincipal.GetLocale();
            // Only rows in the current locale or in "Default" are loaded, keyed by item and
            // culture. A missing key in a lookup yields an empty sequence, so FirstOrDefault
            // returns null and the description falls back to "Default", and then to null.
            var translations = _itemTranslationRepository.Get().AsNoTracking()
                .Where(t => itemIds.Contains(t.ItemId) && (t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default"))
                .Select(t => new { ItemId = t.ItemId, CultureCode = t.TranslationEntry.CultureCode, Translation = t.TranslationEntry.Translation })
                .ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);
            // Grouped by item id, so an item without custom field values gets an empty list rather
            // than null.
            var itemCustomFields = _customFieldValueRepository.Get().AsNoTracking().Filter(itemIds, x => itemIds.Contains(x.ItemId),
                x => new { x.ItemId, x.CustomFieldId, x.Value }, filter => itemIds.Contains(filter.ItemId))
                .ToLookup(x => x.ItemId, x => new CustomFieldValueView { CustomFieldId = x.CustomFieldId, Value = x.Value });

            // Transfer lists are keyed by Id, and rows whose list is not found get a null
            // TransferList.
            var transferLists = _transferListRepository.Get().Where(x => transferListIds.Contains(x.Id)).ToDictionary(x => x.Id);

            return transferListItemsGroupByItemAndTransfer.SelectMany(g =>
            {
                // If the item is missing, item stays null, and the null-conditional check below
                // sends the group down the non-serialized path.
                items.TryGetValue(g.Key.ItemId, out var item);
                // Serialized items keep one client row per stored row, each with its own serial
                // number. For example, a row with requested 1, picked 1 and cancelled and
                // restocked null gives 0 for transfer and 1 in transfer.
                if (item?.IsSerialized ?? false)
                {
                    return g.Select(t => new ClientTransferListItem()
                    {
                        Id = t.Id,
                        Version = t.Version,
                        TransferListId = t.TransferListId,
                        TransferList = (transferLists.TryGetValue(t.TransferListId, out var tr)) ? tr : null,
                        ItemId = t.ItemId,
                        ItemName = item.Name,
                        ItemType = item.Type,
                        ItemExternalId = item.ExternalId,
                        ItemDescription = (translations[new { ItemId = t.ItemId, CultureCode = locale }]?.FirstOrDefault())
                                          ?? (translations[new { ItemId = t.ItemId, CultureCode = "Default" }]?.FirstOrDefault()),
                        PackageQuantity = item.PackageQuantity,

                        CustomFieldValues = new List<CustomFieldValueView>(itemCustomFields[t.ItemId]),
                        CategoryId = item.CategoryId,
                        VendorId = item.VendorId,
                        ManufacturerId = item.ManufacturerId,
                        SerialNumber = t.SerialNumber,
                        QuantityForTransfer = t.RequestedQuantity - t.PickedQuantity.GetValueOrDefault() - t.CancelledQuantity.GetValueOrDefault(),
                        QuantityInTransfer = t.PickedQuantity.GetValueOrDefault() - t.RestockedQuantity.GetValueOrDefault(),
                        UnitOfMeasure = item?.DispenseUnit.ToString()
                    });
                }
                // The first row without a Rule value supplies the Id, Version and keys of the
                // aggregated row.
                var entity = g.FirstOrDefault(t => !t.Rule.HasValue);

                // A single row represents the whole group, with quantities summed across all of
                // its rows. For example, rows with requested 10 and 4, picked 6 and 0, cancelled 1
                // and null, and restocked 2 and null give 14 − 6 − 1 = 7 for transfer and 6 − 2 =
                // 4 in transfer.
                return new[]
                {
                    new ClientTransferListItem()
                    {
                        Id = entity.Id,
                        Version = entity.Version,
                        TransferListId = entity.TransferListId,
                        TransferList =(transferLists.TryGetValue(entity.TransferListId, out var transferList))? transferList: null,
                        ItemId = entity.ItemId,
                        ItemName = item.Name,
                        ItemExternalId = item.ExternalId,
                        
                        ItemDescription = (translations[new { ItemId = entity.ItemId, CultureCode = locale }]?.FirstOrDefault())
                                          ?? (translations[new { ItemId = entity.ItemId, CultureCode = "Default" }]?.FirstOrDefault()),
                        PackageQuantity = item.PackageQuantity,

                        CustomFieldValues = new List<CustomFieldValueView>(itemCustomFields[entity.ItemId]),
                        CategoryId = item.CategoryId,
                        VendorId = item.VendorId,
                        ManufacturerId = item.ManufacturerId,
                        SerialNumber = null,
                        QuantityForTransfer = g.Sum(x => x.RequestedQuantity) - g.Sum(x => x.PickedQuantity.GetValueOrDefault()) - g.Sum(x => x.CancelledQuantity.GetValueOrDefault()),
                        QuantityInTransfer = g.Sum(x => x.PickedQuantity.GetValueOrDefault()) - g.Sum(x => x.RestockedQuantity.GetValueOrDefault()),
                        UnitOfMeasure = item?.DispenseUnit.ToString(),
                        ItemType = item.Type


                    }
                };
            }).AsQueryable();


        }
    }
}
