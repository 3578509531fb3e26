/*
 * Manages item actions on action lists by keeping a local DailyUse record beside each server-side
 * record. Reads return views through GetView and GetViews, from the other part of this partial
 * class. The writes in this part go only to the local DailyUse repository. When a server record
 * has no local copy yet, Delete and UpdateItem copy it into a new local record stamped with the
 * server version, so the local change stands in for the server row. New records get a GUID id if
 * they have none and are returned as freshly read views.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionService : IItemActionService, IReadOnlyService<ItemActionView>
    {
        private readonly IItemActionRepository _itemActionRepository;
        private readonly IDailyUseItemActionRepository _dailyUseItemActionRepository;
        private readonly IItemActionListRepository _itemActionListRepository;
        private readonly IItemRepository _itemsRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCategoryRepository _itemCategoryRepository;
        private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
        private readonly IItemActionQuantitiesRepository _quantitiesRepository;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
        /// <summary>
        /// Used by Delete and UpdateItem to copy every property of a server ItemAction into a new
        /// DailyUseItemAction before the local changes are applied.
        /// </summary>
        private readonly ObjectCopier _copier;

        public ItemActionService(IItemActionRepository itemActionRepository, IDailyUseItemActionRepository dailyUseItemActionRepository,
        IItemActionListRepository itemActionListRepository, IItemRepository itemsRepository, IItemTranslationRepository itemTranslationRepository,
        IItemCategoryRepository itemCategoryRepository, IServiceCalibrationRepository serviceCalibrationRepository, IItemActionQuantitiesRepository quantitiesRepository,
        IVendorSettingsRepository vendorSettingsRepository, IDailyUseCodeEntityRepository dailyUseCodeEntityRepository,
        IDailyUseItemCustomFieldValueService itemCustomFieldValueService, ObjectCopier copier)
        {
            _itemActionRepository = itemActionRepository;
            _dailyUseItemActionRepository = dailyUseItemActionRepository;
            _itemActionListRepository = itemActionListRepository;
            _itemsRepository = itemsRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _itemCategoryRepository = itemCategoryRepository;
            _serviceCalibrationRepository = serviceCalibrationRepository;
            _quantitiesRepository = quantitiesRepository;
            _vendorSettingsRepository = vendorSettingsRepository;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _copier = copier;
        }

        /// <summary>
        /// A null serialNumber matches every view for the list and item pair, and a non-null one
        /// matches only that serial. SingleOrDefault throws if more than one view matches, for
        /// example two serials of the same item when null is passed. When nothing matches, a
        /// zero-quantity record is added in the item's units.
        /// </summary>
        public ItemActionView GetOrAddActionListItem(ItemActionListView list, Item item, string serialNumber)
        {
            return GetViews(list.Id, item.Id).SingleOrDefault(x => serialNumber == null || x.SerialNumber == serialNumber) ??
                AddActionListItem(list.Id, item.Id, serialNumber, item.Units);
        }
        /// <summary>
        /// Every quantity starts at zero, and LinkedEntityVersion is 0, the same value Delete and
        /// UpdateItem store when no server record exists.
        /// </summary>
        public ItemActionView AddActionListItem(string itemActionListId, string itemId, string serialNumber, QuantityUnits units)
        {
            var itemAction = new DailyUseItemAction { ItemActionListId = itemActionListId, LinkedEntityVersion = 0, ItemId = itemId,
                 SerialNumber = serialNumber, TotalQuantity = 0,
                AvailableQuantity = 0, ReceivedQuantity = 0, NotReceivedQuantity = 0, RestockedQuantity = 0, Units = units };

            return Add(itemAction);
        }

        /// <summary>
        /// Total, not-received and available quantities come from the caller, while received and
        /// restocked quantities still start at zero.
        /// </summary>
        public ItemActionView AddActionListItem(string itemActionListId, string itemId, string serialNumber, QuantityUnits units, int totalQuantity, int notReceivedQty, int availableQty, string deviceId, LocationAssignmentRule? rule)
        {
            var itemAction = new DailyUseItemAction { ItemActionListId = itemActionListId, LinkedEntityVersion = 0, ItemId = itemId,
                 SerialNumber = serialNumber, TotalQuantity = totalQuantity,
                AvailableQuantity = availableQty, ReceivedQuantity = 0, NotReceivedQuantity = notReceivedQty, RestockedQuantity = 0, Units = units, Rule = rule, DeviceId = deviceId};

            return Add(itemAction);
        }
        /// <summary>
        /// Deletion is soft: the record is flagged IsDeleted locally and never removed from either
        /// repository.
        /// </summary>
        public bool Delete(string id)
        {
            var serverItemAction = _itemActionRepository.Get(id);
            var localItemAction = _dailyUseItemActionRepository.Get(id);
            // Only the server record exists, so it is copied into a new local record that carries
            // the deletion flag and the server version.
            if (localItemAction == null && serverItemAction != null)
            {
                localItemAction = new DailyUseItemAction();
                _copier.CopyProperties<ItemAction, DailyUseItemAction>(serverItemAction, localItemAction);
                localItemAction.IsDeleted = true;
                localItemAction.LinkedEntityVersion = serverItemAction?.Version ?? 0;

                _dailyUseItemActionRepository.Add(localItemAction);
                return true;
            }
            // Neither repository knows the id, so nothing is written.
            if (localItemAction == null)
                return false;

            // The existing local record is re-linked to the current server version, or 0 if the
            // server record is gone, and the result of the repository Update is returned.
            localItemAction.IsDeleted = true;
            localItemAction.LinkedEntityVersion = serverItemAction?.Version ?? 0;

            return _dailyUseItemActionRepository.Update(localItemAction, localItemAction.Id);
        }
        private ItemActionView Add(DailyUseItemAction itemAction)
        {
            // A caller-supplied id is kept, and a GUID is assigned only when Id is null or empty.
            if(String.IsNullOrEmpty(itemAction.Id))
            {
                itemAction.Id = Guid.NewGuid().ToString();
            }
            _dailyUseItemActionRepository.Add(itemAction);
            // The record is read back as a view rather than mapped directly, so the caller gets
            // the stored state.
            return GetView(itemAction.Id);
        }

        /// <summary>
        /// The values overwrite the record rather than merge into it. A null quantity becomes 0,
        /// and serialNumber, rule and deviceId are stored even when null. For example,
        /// UpdateItem(id, 5, null, null, ...) leaves total 5, available 0 and not-received 0.
        /// canceledQuantity is stored as NotReceivedQuantity.
        /// </summary>
        public bool UpdateItem(string id, int? totalQuantity, int? availableQuantity, int? canceledQuantity, LocationAssignmentRule? rule, string serialNumber, string deviceId)
        {
            var serverItemAction = _itemActionRepository.Get(id);
            var localItemAction = _dailyUseItemActionRepository.Get(id);
            // This copies the server record on first local change, in the same way as Delete, and
            // returns true without calling Update.
            if (localItemAction == null && serverItemAction != null)
            {
                localItemAction = new DailyUseItemAction();
                _copier.CopyProperties<ItemAction, DailyUseItemAction>(serverItemAction, localItemAction);
                localItemAction.TotalQuantity = totalQuantity ?? 0;
                localItemAction.AvailableQuantity = availableQuantity ?? 0;
                localItemAction.NotReceivedQuantity = canceledQuantity ?? 0;
                localItemAction.SerialNumber = serialNumber;
                localItemAction.Rule = rule;
                localItemAction.DeviceId = deviceId;
                localItemAction.LinkedEntityVersion = serverItemAction?.Version ?? 0;

                _dailyUseItemActionRepository.Add(localItemAction);
                return true;
            }
            // An id unknown to both repositories returns false.
            if (localItemAction == null)
                return false;

            // These assignments repeat the copy branch, so a change to one branch must be mirrored
            // in the other.
            localItemAction.TotalQuantity = totalQuantity ?? 0;
            localItemAction.AvailableQuantity = availableQuantity ?? 0;
            localItemAction.NotReceivedQuantity = canceledQuantity ?? 0;
            localItemAction.SerialNumber = serialNumber;
            localItemAction.Rule = rule;
            localItemAction.DeviceId = deviceId;
            localItemAction.LinkedEntityVersion = serverItemAction?.Version ?? 0;

            return _dailyUseItemActionRepository.Update(localItemAction, localItemAction.Id);
        }
    }
}
