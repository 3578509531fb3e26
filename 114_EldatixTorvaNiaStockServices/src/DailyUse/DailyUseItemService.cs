using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Autofac;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Reporting.Client;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Item = Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Mappings.Item;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        private readonly IItemRepository _repository;
        private readonly IPickRepository _pickRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IItemCategoryService _itemCategoryService;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IDailyUseCostAllocationStructureService _costAllocationStructureService;
        private readonly IDailyUseQuantityRestrictionService _quantityRestrictionService;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IPlacementEventService _placementEventService;
        private readonly IItemLocationIteratorService _locationIteratorService;
        private readonly IDailyUseMatchingItemRepository _dailyUseMatchingItemsRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemCategoryRepository _itemCategoryRepository;
        private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
        private readonly ISettingsViewRepository _settings;
        private readonly IVendorSettingsRepository _vendorSettings;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        private readonly IShopFloorPrivilegesRepository _shopFloorPrivilegesRepository;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
        private readonly IAccessControlProvider _accessControlProvider;
        private readonly ObjectCopier _objectCopier;

        private readonly ItemStatus[] DefaultStatuses = { ItemStatus.Active, ItemStatus.Active, ItemStatus.PhaseOut };

        /// <summary>
        /// Takes each service and repository the slices of this class use.
        /// </summary>
        public DailyUseItemService(
            IItemRepository repository,
            IPickRepository pickRepository,
            IDeviceRepository deviceRepository,
            IItemCategoryService itemCategoryService,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IDailyUseCostAllocationStructureService costAllocationStructureService,
            IDailyUseQuantityRestrictionService quantityRestrictionService,
            IDailyUseSerializedItemInstanceService serializedItemInstanceService,
            IPlacementEventService placementEventService,
            IItemLocationIteratorService locationIteratorService,
            IDailyUseMatchingItemRepository dailyUseMatchingItemsRepository,
            IItemTranslationRepository itemTranslationRepository,
            IItemCategoryRepository itemCategoryRepository,
            IServiceCalibrationRepository serviceCalibrationRepository,
            ISettingsViewRepository settings,
            IVendorSettingsRepository vendorSettings,
            IDailyUseCodeEntityRepository dailyUseCodeEntityRepository,
            IShopFloorPrivilegesRepository shopFloorPrivilegesRepository,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            IAccessControlProvider accessControlProvider,
            ObjectCopier objectCopier)
        {
            _repository = repository;
            _pickRepository = pickRepository;
            _deviceRepository = deviceRepository;
            _itemCategoryService = itemCategoryService;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _costAllocationStructureService = costAllocationStructureService;
            _quantityRestrictionService = quantityRestrictionService;
            _serializedItemInstanceService = serializedItemInstanceService;
            _placementEventService = placementEventService;
            _locationIteratorService = locationIteratorService;
            _dailyUseMatchingItemsRepository = dailyUseMatchingItemsRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _itemCategoryRepository = itemCategoryRepository;
            _serviceCalibrationRepository = serviceCalibrationRepository;
            _settings = settings;
            _vendorSettings = vendorSettings;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _shopFloorPrivilegesRepository = shopFloorPrivilegesRepository;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _accessControlProvider = accessControlProvider;
            _objectCopier = objectCopier;
        }

        public IQueryable<AvailableForPickView> GetAvailableForPick(string deviceId, string username, string role, string[] caStructure, string locationId, string itemId, string relationItemId, AuthenticationInfo authentication, ItemStatus[] acceptableStatuses = null)
        {
            // Phase-in (New) items are added only when the caller passed its own status list
            // without them and the user holds the CanPickPhaseInItems privilege; a null list stays
            // null and is passed on unchanged.
            if (acceptableStatuses != null && !acceptableStatuses.Contains(ItemStatus.New))
            {
                if (_shopFloorPrivilegesRepository.HasPrivilege(x => x.CanPickPhaseInItems))
                {
                    acceptableStatuses = acceptableStatuses.Concat(new[] {ItemStatus.New}).ToArray();
                }
            }
            
            return GetAvailableForPick(deviceId, username, role, caStructure, locationId, itemId, relationItemId, true, authentication, acceptableStatuses);
        }

        public IQueryable<AvailableForPickView> GetNotAssignedItemsForPick(string deviceId, string username, string role, string[] caStructure)
        {
            // Assignments with the AllowByItemName rule are left out here, so items that have only
            // such assignments count as unassigned.
            var itemsAssignedToLocation = new HashSet<string>(
                _dailyUseItemLocationAssignmentService
                    .GetEntitiesViews(deviceId)
                    .Where(assignment => assignment.Rule != AssignmentRule.AllowByItemName)
                    .Select(assignment => assignment.ItemId));

            // Item IDs are brought into memory so they can be filtered against the in-memory hash
            // set.
            var unassignedItems = _repository
                .Get()
                .Select(x => x.Id)
                .AsEnumerable()
                .Where(itemId => !itemsAssignedToLocation.Contains(itemId))
                .ToArray();

            // Every item is paired with a null assignment, because none of these items has a
            // location assignment to pass on.
            return GetItemsForPick(deviceId, username, role, caStructure, locationId: null, itemId: null, relationItemId: null, acceptableStatuses: DefaultStatuses, authentication: null, applyRestrictions: true,
                assignments: unassignedItems.Select(item => (item, (ItemLocationAssignmentView)null)).ToArray());
        }

        private IQueryable<AvailableForPickView> GetAvailableForPick(string deviceId, string username, string role, string[] caStructure,
            string locationId, string itemId, string relationItemId, bool applyRestrictions, AuthenticationInfo authentication, ItemStatus[] acceptableStatuses)
        {
            // A single itemId narrows the assignments to that item; with no itemId, null is passed
            // instead of an array.
            var assignments = _dailyUseItemLocationAssignmentService
                .GetEntitiesViews(deviceId, itemId != null ? new[] { itemId } : null)
                .Where(assignment => assignment.Rule != AssignmentRule.AllowByItemName)
                .AsEnumerable()
                .Select(assignment => (assignment.ItemId, assignment))
                .ToArray();

            return GetItemsForPick(deviceId, username, role, caStructure, locationId, itemId, relationItemId, assignments, acceptableStatuses, authentication, applyRestrictions);
        }
        
        /// <summary>
        /// Item1 is the category name and Item2 is the parent ID. The path runs from the root down,
        /// for example C (parent B) and B (parent A) give [A, B, C]. Only the first entry of each
        /// key is used.
        /// </summary>
        private CategoryView[] GetCategoryPath(string categoryId, ILookup<string, Tuple<string, string>> categories)
        {
            if (string.IsNullOrWhiteSpace(categoryId) || !categories.Contains(categoryId))
            {
                return null;
            }

            var categoryPath = new List<CategoryView>();

            var category = categories[categoryId].First();

            categoryPath.Add(new CategoryView
            {
                Id = categoryId,
                Name = category.Item1
            });

            // The walk stops at a blank parent ID or at a parent that is not in the lookup.
            while (!string.IsNullOrWhiteSpace(category.Item2) && categories.Contains(category.Item2))
            {
                // The parent ID is saved before category is reassigned, so it labels the entry
                // that is added next.
                var categoryIdCopy = category.Item2;
                category = categories[category.Item2].First();

                categoryPath.Insert(0, new CategoryView
                {
                    Id = categoryIdCopy,
                    Name = category.Item1
                });
            }

            return categoryPath.ToArray();
        }
    }
}
