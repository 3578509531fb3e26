using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// The daily-use item service's pick, return and restock lists over assignment views held in memory.
    /// </summary>
    public class DailyUseItemServiceTests
    {
        private sealed class InMemoryPickRepository : ServicesInMemoryRepository<Pick>, IPickRepository { }
        private sealed class InMemoryItemTranslationRepository : ServicesInMemoryRepository<ItemTranslation>, IItemTranslationRepository { }
        private sealed class InMemoryServiceCalibrationRepository : ServicesInMemoryRepository<ServiceCalibration>, IServiceCalibrationRepository { }
        private sealed class InMemoryVendorSettingsRepository : ServicesInMemoryRepository<VendorSettings>, IVendorSettingsRepository { }
        private sealed class InMemorySettingsViewRepository : ServicesInMemoryRepository<SettingsView>, ISettingsViewRepository { }

        private sealed class NoCustomFields : IDailyUseItemCustomFieldValueService
        {
            public ICollection<CustomField> GetNewOrLegacy() => new CustomField[0];
            public string[] GetLegacyCustomFields() => new string[0];
            public IReadOnlyDictionary<string, CustomFieldView> GetSfiItemCustomFields(string[] legacyCustomFields) => new Dictionary<string, CustomFieldView>();
        }

        private sealed class QuantityLimits : IDailyUseQuantityRestrictionService
        {
            public readonly Dictionary<string, int> Limits = new Dictionary<string, int>();

            public IDictionary<string, int> GetItemsQuantityLimit(string[] itemIds, string name, string role, string deviceId) =>
                itemIds.ToDictionary(id => id, id => Limits.TryGetValue(id, out var limit) ? limit : int.MaxValue);
        }

        // Hands out the assignment views of the device, as the location assignment service builds them from its stores.
        private sealed class AssignmentViews : IDailyUseItemLocationAssignmentService
        {
            public readonly List<ItemLocationAssignmentView> Views = new List<ItemLocationAssignmentView>();

            public IQueryable<ItemLocationAssignmentView> GetEntitiesViews(string deviceId) =>
                Views.Where(x => x.Location.StorageDevice.DeviceId == deviceId).AsQueryable();
            public IQueryable<ItemLocationAssignmentView> GetEntitiesViews(string deviceId, string[] itemIds, bool includeLocked, bool includeAllLocations, bool includeRelatedEntities = true) =>
                GetEntitiesViews(deviceId).Where(x => itemIds == null || itemIds.Contains(x.ItemId));

            public IQueryable<ItemLocationAssignmentView> GetEntitiesViews(string deviceId, string itemId, string locationId) => throw new NotSupportedException();
            public IQueryable<ItemLocationAssignmentView> GetEntitiesIncludedViews(string deviceId) => throw new NotSupportedException();
            public ItemLocationAssignmentView GetView(string deviceId, string itemId, string stockLocationId, LocationAssignmentRule? rule) => throw new NotSupportedException();
            public ItemLocationAssignmentView GetEntityIncludedView(string id, string deviceId) => throw new NotSupportedException();
            public IQueryable<LocationAssignmentView> GetItemAssignmentViews(string deviceId, string itemId, string locationId, LocationAssignmentRule? rule) => throw new NotSupportedException();
            public IQueryable<ItemAvailabilityView> GetItemAvailabilityView(string deviceId, string itemId) => throw new NotSupportedException();
            public IQueryable<ItemAssignmentStockLocationView> GetItemAssignmentStockLocationViews(string deviceId) => throw new NotSupportedException();
            public IQueryable<ItemLocationForWithdrawListView> GetItemWithdrawList(string deviceId, string itemId) => throw new NotSupportedException();
            public IQueryable<ItemLocationForWithdrawListView> GetLocationWithdrawList(string deviceId, string locationId) => throw new NotSupportedException();
            public ItemLocationForWithdrawListView GetSettingWithdrawList(string deviceId, string assignmentId) => throw new NotSupportedException();
            public void MoveAssignments(string deviceId, ItemLocationAssignmentView fromAssignment, string toLocationId, int quantity, string lotNumber, IEnumerable<string> serialNumbers) => throw new NotSupportedException();
            public void AddPlacementEvent(ItemLocationAssignmentView locationAssignment, ItemDeviceAssignmentView deviceAssignment, int quantityBeforeTransaction, IEnumerable<string> serialNumbers) => throw new NotSupportedException();
            public DailyUseItemLocationAssignment Transform(ItemLocationAssignmentView view) => throw new NotSupportedException();
            public ItemLocationAssignmentView Transform(DailyUseItemLocationAssignment assignment) => throw new NotSupportedException();
            public DailyUseItemLocationAssignment AddOrUpdate(DailyUseItemLocationAssignment entity) => throw new NotSupportedException();
            public IQueryable<DailyUseItemLocationAssignment> Get() => throw new NotSupportedException();
            public void Add(DailyUseItemLocationAssignment item) => throw new NotSupportedException();
            public bool Update(DailyUseItemLocationAssignment item, string id) => throw new NotSupportedException();
            public bool Delete(string id) => throw new NotSupportedException();
            public bool Delete(DailyUseItemLocationAssignment item) => throw new NotSupportedException();
        }

        private readonly InMemoryItemRepository _items = new InMemoryItemRepository();
        private readonly InMemoryPickRepository _picks = new InMemoryPickRepository();
        private readonly AssignmentViews _assignments = new AssignmentViews();
        private readonly QuantityLimits _limits = new QuantityLimits();
        private readonly InMemoryDailyUseCodeEntityRepository _codes = new InMemoryDailyUseCodeEntityRepository();
        private readonly DailyUseItemService _service;

        public DailyUseItemServiceTests()
        {
            var devices = new InMemoryDeviceRepository(new Device { Id = "D1", DeviceSettings = new DeviceSettings() });
            var settings = new InMemorySettingsViewRepository();
            settings.Add(new SettingsView { Id = "S", TimePeriodForMostRecentPicks = 30 });

            _service = new DailyUseItemService(_items, _picks, devices, null, _assignments, null, _limits, null, null,
                new ItemLocationIteratorService(), null, new InMemoryItemTranslationRepository(), new InMemoryItemCategoryRepository(),
                new InMemoryServiceCalibrationRepository(), settings, new InMemoryVendorSettingsRepository(),
                _codes, null, new NoCustomFields(), null, null);
        }

        private Item AddItem(string id, ItemStatus status = ItemStatus.Active, int? packageQuantity = null)
        {
            var item = new Item
            {
                Id = id, Name = id, Status = status, PackageQuantity = packageQuantity, VendorItem = new VendorItem(),
                ManufacturerItem = new ManufacturerItem(), Units = new QuantityUnits(), CustomFieldValues = new List<ItemCustomFieldValue>(),
                Translations = new List<ItemTranslation>()
            };
            _items.Add(item);
            return item;
        }

        private void Assign(Item item, string locationId, int quantity, int? maxQuantity = null,
            LocationAssignmentRule rule = LocationAssignmentRule.Default, DeviceType deviceType = DeviceType.Shelf,
            StockLocationStatus status = StockLocationStatus.Active, DateTimeOffset? lastRestock = null)
        {
            _assignments.Views.Add(new ItemLocationAssignmentView
            {
                Id = item.Id + locationId + rule, ItemId = item.Id, Item = item, LocationId = locationId, Quantity = quantity,
                MaxQuantity = maxQuantity, Rule = rule, LastRestock = lastRestock,
                Location = new StockLocationView
                {
                    Id = locationId, Name = locationId, DisplayName = locationId, Status = status,
                    StorageDevice = new StorageDevice { Id = "SD-" + deviceType, DeviceId = "D1", DeviceType = deviceType, Name = deviceType.ToString() }
                }
            });
        }

        [Fact]
        public void PickListSumsTheDeviceStockPerItemCappedByTheUsersLimit()
        {
            var drill = AddItem("drill");
            var glove = AddItem("glove");
            var retired = AddItem("retired", ItemStatus.Inactive);
            var byName = AddItem("byName");
            var unassigned = AddItem("unassigned");
            Assign(drill, "L1", 3);
            Assign(drill, "L2", 4);
            Assign(drill, "L3", 100, rule: LocationAssignmentRule.AllowByItemName);
            Assign(glove, "L1", 2);
            Assign(retired, "L2", 5);
            Assign(byName, "L4", 9, rule: LocationAssignmentRule.AllowByItemName);
            _limits.Limits["drill"] = 5;
            _picks.Add(new Pick { Id = "P1", DeviceId = "D1", UserName = "anna", ItemId = "glove", Quantity = 1, CreatedOn = DateTimeOffset.UtcNow });

            var available = _service.GetAvailableForPick("D1", "anna", "worker", null, null, null, null, null,
                new[] { ItemStatus.Active, ItemStatus.New }).ToDictionary(x => x.Id);

            Assert.Equal(new[] { "drill", "glove" }, available.Keys.OrderBy(x => x));
            Assert.Equal(5, available["drill"].Quantity);
            Assert.Equal(7, available["drill"].TotalQuantity);
            Assert.Equal(2, available["glove"].Quantity);
            Assert.Equal(1, available["glove"].FrequentlyPickedOrder);

            // Items whose only assignments are by item name count as not assigned.
            var notAssigned = _service.GetNotAssignedItemsForPick("D1", "anna", "worker", null).Select(x => x.Id).OrderBy(x => x);
            Assert.Equal(new[] { "byName", "unassigned" }, notAssigned);
        }

        [Fact]
        public void WithdrawListsTakeServiceStockFromUnrestrictedLocationsWithoutTheUsersLimit()
        {
            var drill = AddItem("drill");
            Assign(drill, "L1", 4, rule: LocationAssignmentRule.Unrestricted);
            Assign(drill, "L2", 3);
            _limits.Limits["drill"] = 1;

            Assert.Equal(4, _service.GetAvailableForService("D1", "anna", "worker", null, null, null).Single().Quantity);
            Assert.Equal(7, _service.GetAvailableForTransfer("D1", "anna", "worker", null, null, null, "drill").Single().Quantity);
        }

        [Fact]
        public void PickLocationsAreTakenOldestRestockFirstUntilTheQuantityIsCovered()
        {
            var drill = AddItem("drill");
            Assign(drill, "L1", 3, lastRestock: DateTimeOffset.UtcNow.AddDays(-2));
            Assign(drill, "L2", 4, lastRestock: DateTimeOffset.UtcNow.AddDays(-1));
            Assign(drill, "L3", 8, lastRestock: DateTimeOffset.UtcNow);

            var locations = _service.GetItemLocationsForPick("D1", new[] { new AvailableForPickView { Id = "drill", Quantity = 5 } })
                .ToDictionary(x => x.LocationId, x => x.Quantity);

            Assert.Equal(new Dictionary<string, int> { ["L1"] = 3, ["L2"] = 2 }, locations);
        }

        [Fact]
        public void PickLocationsOfAnItemWithoutVendorBarcodeCarryItsBarcodeCode()
        {
            var drill = AddItem("drill");
            Assign(drill, "L1", 3);
            _codes.Add(new DailyUseCodeEntity { Id = "C1", EntityType = "Item", EntityId = "drill", CodeType = CodeType.Main, Code = "D-100" });
            _codes.Add(new DailyUseCodeEntity { Id = "C2", EntityType = "Item", EntityId = "drill", CodeType = CodeType.Barcode, Code = "4711" });

            var location = _service.GetItemLocationsForPick("D1", new[] { new AvailableForPickView { Id = "drill", Quantity = 1 } }).Single();

            Assert.Equal("4711", location.BarCode);
        }

        [Fact]
        public void ReturnedPicksFillLocationsUpToTheirMaximumAndAreLinkedToThem()
        {
            var drill = AddItem("drill");
            Assign(drill, "L1", 2, maxQuantity: 4, lastRestock: DateTimeOffset.UtcNow.AddDays(-1));
            Assign(drill, "L2", 0, lastRestock: DateTimeOffset.UtcNow);
            Assign(drill, "L3", 4, maxQuantity: 4);
            Assign(drill, "L4", 0, rule: LocationAssignmentRule.Scrap);
            _picks.Add(new Pick { Id = "P1", DeviceId = "D1", ItemId = "drill", Quantity = 2 });
            _picks.Add(new Pick { Id = "P2", DeviceId = "D1", ItemId = "drill", Quantity = 3 });

            var locations = _service.GetItemLocationsForReturnCreateList("D1", LocationAssignmentRule.Default,
                new[] { new PickForReturnView { PickId = "P1", Quantity = 2 }, new PickForReturnView { PickId = "P2", Quantity = 3 } })
                .ToDictionary(x => x.LocationId);

            Assert.Equal(new[] { "L1", "L2" }, locations.Keys.OrderBy(x => x));
            Assert.Equal(2, locations["L1"].Quantity);
            Assert.Equal(3, locations["L2"].Quantity);
            Assert.Equal("P1", locations["L1"].Source.Picks.Single().PickId);
            Assert.Equal(new[] { ("P2", 3) }, locations["L2"].Source.Picks.Select(x => (x.PickId, x.Quantity)));
        }

        [Fact]
        public void RestockOffersTheRoomOfServiceableLocationsAndWholePackagesOnCoils()
        {
            var screw = AddItem("screw", packageQuantity: 6);
            Assign(screw, "C1", 23, maxQuantity: 50, deviceType: DeviceType.VerticalCoil, status: StockLocationStatus.Serviceable);
            Assign(screw, "S1", 15, maxQuantity: 20, status: StockLocationStatus.Serviceable);
            Assign(screw, "S2", 0, maxQuantity: 20, status: StockLocationStatus.Disabled);

            var locations = _service.GetItemLocationsForRestockCreateList("D1",
                new[] { new ItemRestockQuantity { ItemId = "screw", Quantity = 30 } }).ToDictionary(x => x.LocationId, x => x.Quantity);

            // The coil has room for 27, offered as four packages of 6; the shelf takes its 5.
            Assert.Equal(new Dictionary<string, int> { ["C1"] = 24, ["S1"] = 5 }, locations);
        }
    }
}
