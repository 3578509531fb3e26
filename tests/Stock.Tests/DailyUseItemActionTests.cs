using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using TorvaNia.Services.Tests;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// The item actions of the daily-use lists: server records merged with the device's own copies
    /// and quantities, on in-memory repositories.
    /// </summary>
    public class DailyUseItemActionTests
    {
        private sealed class InMemoryItemActionRepository : ServicesInMemoryRepository<ItemAction>, IItemActionRepository { }
        private sealed class InMemoryDailyUseItemActionRepository : ServicesInMemoryRepository<DailyUseItemAction>, IDailyUseItemActionRepository { }
        private sealed class InMemoryItemActionListRepository : ServicesInMemoryRepository<ItemActionList>, IItemActionListRepository { }
        private sealed class InMemoryItemTranslationRepository : ServicesInMemoryRepository<ItemTranslation>, IItemTranslationRepository { }
        private sealed class InMemoryServiceCalibrationRepository : ServicesInMemoryRepository<ServiceCalibration>, IServiceCalibrationRepository { }
        private sealed class InMemoryItemActionQuantitiesRepository : ServicesInMemoryRepository<ItemActionQuantity>, IItemActionQuantitiesRepository { }
        private sealed class InMemoryVendorSettingsRepository : ServicesInMemoryRepository<VendorSettings>, IVendorSettingsRepository { }

        private sealed class NoLegacyCustomFields : IDailyUseItemCustomFieldValueService
        {
            public ICollection<CustomField> GetNewOrLegacy() => new List<CustomField>();
            public string[] GetLegacyCustomFields() => null;
            public IReadOnlyDictionary<string, CustomFieldView> GetSfiItemCustomFields(string[] legacyCustomFields) => new Dictionary<string, CustomFieldView>();
        }

        private readonly InMemoryItemActionRepository _server = new InMemoryItemActionRepository();
        private readonly InMemoryDailyUseItemActionRepository _local = new InMemoryDailyUseItemActionRepository();
        private readonly InMemoryItemActionListRepository _lists = new InMemoryItemActionListRepository();
        private readonly InMemoryItemActionQuantitiesRepository _quantities = new InMemoryItemActionQuantitiesRepository();
        private readonly InMemoryItemRepository _items = new InMemoryItemRepository(
            new Item { Id = "I1", Name = "Drill", IsQuoted = true, VendorItem = new VendorItem(), ManufacturerItem = new ManufacturerItem(), Units = new QuantityUnits() },
            new Item { Id = "I2", Name = "Gauge", IsSerialized = true, VendorItem = new VendorItem(), ManufacturerItem = new ManufacturerItem(), Units = new QuantityUnits() });
        private readonly ItemActionService _service;

        public DailyUseItemActionTests()
        {
            _lists.Add(new ItemActionList { Id = "P", Type = ItemActionType.Purchase });
            _lists.Add(new ItemActionList { Id = "S", Type = ItemActionType.Stock });
            _service = new ItemActionService(_server, _local, _lists, _items, new InMemoryItemTranslationRepository(),
                new InMemoryItemCategoryRepository(), new InMemoryServiceCalibrationRepository(), _quantities,
                new InMemoryVendorSettingsRepository(), new InMemoryDailyUseCodeEntityRepository(), new NoLegacyCustomFields(), new ObjectCopier());
        }

        [Fact]
        public void ActionsAddedOnTheDeviceReadBackWithItemDetailsAndOverstockOnlyOnPurchaseLists()
        {
            using (new Principal(1))
            {
                var added = _service.AddActionListItem("P", "I1", null, new QuantityUnits(), 5, 0, 0, "D1", null);
                _service.AddActionListItem("S", "I1", null, new QuantityUnits(), 3, 0, 0, "D1", null);
                _service.AddActionListItem("S", "I2", "SN-7", new QuantityUnits());

                var view = _service.GetViews("P", "I1").Single();
                Assert.Equal(added.Id, view.Id);
                Assert.Equal("Drill", view.ItemName);
                Assert.Equal(5, view.TotalQuantity);
                Assert.True(view.IsOverstockingAllowed);
                Assert.False(_service.GetViews("S", "I1").Single().IsOverstockingAllowed);
                Assert.Equal(new[] { "SN-7" }, _service.GetSerializedViews().Select(x => x.SerialNumber).ToArray());
            }
        }

        [Fact]
        public void ChangingAServerActionKeepsALocalCopyThatWinsUntilDeleted()
        {
            _server.Add(new ItemAction { Id = "A1", ItemActionListId = "S", ItemId = "I1", TotalQuantity = 5, AvailableQuantity = 1, Version = 3, Units = new QuantityUnits() });

            using (new Principal(1))
            {
                Assert.True(_service.UpdateItem("A1", 8, 2, null, null, null, "D1"));

                Assert.Equal(5, _server.Get("A1").TotalQuantity);
                Assert.Equal(3, _local.Get("A1").LinkedEntityVersion);
                var view = _service.GetView("A1");
                Assert.Equal(8, view.TotalQuantity);
                Assert.Equal(2, view.AvailableQuantity);
                Assert.Equal(8, _service.GetPickViews().Single().TotalQuantity);

                Assert.True(_service.Delete("A1"));
                Assert.Null(_service.GetView("A1"));
                Assert.Empty(_service.GetPickViews());
                Assert.False(_service.Delete("unknown"));
            }
        }

        [Fact]
        public void QuantitiesNeverLowerTheTotalAndReceivedFollowsRestocked()
        {
            _server.Add(new ItemAction { Id = "A1", ItemActionListId = "S", ItemId = "I1", TotalQuantity = 5, Version = 1, Units = new QuantityUnits() });

            using (new Principal(1))
            {
                var stored = _service.UpdateQuantities(new ItemActionView { Id = "A1", TotalQuantity = 6, RestockedQuantity = 4, ReceivedQuantity = 2 });
                Assert.Same(stored, _quantities.Items.Single());
                Assert.Equal(4, stored.ReceivedQuantity);
                Assert.Equal(1, stored.LinkedEntityVersion);
                Assert.Equal(6, _service.GetView("A1").TotalQuantity);

                Assert.Throws<InvalidOperationException>(() => _service.UpdateQuantities(new ItemActionView { Id = "A1", TotalQuantity = 5 }));
            }
        }

        [Fact]
        public void ListQuantitiesAreAggregatedPerItemForTheDevice()
        {
            var itemActionItems = new ItemActionItemService(_items, _service, null, null);

            using (new Principal(1))
            {
                _service.AddActionListItem("S", "I1", null, new QuantityUnits(), 4, 1, 3, "D1", null);
                _service.AddActionListItem("S", "I1", null, new QuantityUnits(), 2, 0, 2, null, null);
                _service.AddActionListItem("S", "I1", null, new QuantityUnits(), 9, 0, 9, "D2", null);

                var line = itemActionItems.GetItemQuantityAggregationByList("S", "D1").Single();
                Assert.Equal("I1", line.ItemId);
                Assert.Equal(6, line.Quantity);
                Assert.Equal(4, line.AvailableQuantityForNotReceive);
            }
        }
    }
}
