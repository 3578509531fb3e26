using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation;
using TorvaNia.Services.Tests;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// The stock validation services' rules, run on in-memory repositories.
    /// </summary>
    public class ServicesValidationTests
    {
        private static string Key(EntityValidationResult result) =>
            result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;

        [Fact]
        public void ItemCategoryNeedsNameAnExistingParentAndNoItemsBelowToBeDeleted()
        {
            var root = new ItemCategory { Id = "C1", Name = "Tools" };
            var child = new ItemCategory { Id = "C2", Name = "Drills", ParentId = "C1", Items = new[] { new Item { Id = "I1" } } };
            root.Children = new[] { child };
            var service = new ItemCategoryValidationService(new InMemoryItemCategoryRepository(root, child), StockEventSource.AdministrationLog);

            Assert.Equal("MissingName", Key(service.ValidateBeforeAdd(new ItemCategory { Id = "C3" })));
            Assert.Equal("NonExistentParentItemCategory", Key(service.ValidateBeforeAdd(new ItemCategory { Id = "C3", Name = "Bits", ParentId = "C9" })));
            Assert.False(service.ValidateBeforeAdd(new ItemCategory { Id = "C3", Name = "Bits", ParentId = "C1" }).IsCritical);
            Assert.Equal("CannotDeleteCategoryWithItemsAssigned", Key(service.ValidateBeforeDelete("C1")));
        }

        [Fact]
        public void LocationAssignmentRulesFollowTheItemAndTheLocation()
        {
            var device = new Device { Id = "D1", DeviceInformation = new DeviceInformation { Status = default(DeviceStatus) } };
            var storage = new StorageDevice { Id = "S1", Device = device, Capabilities = StorageDeviceCapability.HandlesOnlySerializedItems };
            var location = new StockLocation { Id = "L1", StorageDevice = storage };
            var durable = new Item { Id = "I1", Type = ItemType.Durable, Status = ItemStatus.Released };
            var consumable = new Item { Id = "I2", Type = ItemType.Consumable, Status = ItemStatus.Released };
            var obsolete = new Item { Id = "I3", Type = ItemType.Durable, Status = ItemStatus.Obsolete };
            var serialized = new Item { Id = "I4", Type = ItemType.Durable, Status = ItemStatus.Released, IsSerialized = true };
            var service = new ItemLocationAssignmentValidationService(new InMemoryItemLocationAssignmentRepository(),
                new InMemoryItemRepository(durable, consumable, obsolete, serialized), new InMemoryStockLocationRepository(location),
                new InMemorySerializedItemInstanceRepository(), new InMemoryItemDeviceAssignmentRepository(), StockEventSource.AdministrationLog);

            EntityValidationResult Add(string item, int quantity, int? max = null, LocationAssignmentRule rule = LocationAssignmentRule.AnyLocation)
            {
                using (new Principal(1))
                {
                    return service.ValidateBeforeAdd(new ItemLocationAssignment { Id = "A1", ItemId = item, LocationId = "L1", Quantity = quantity, MaxQuantity = max, Rule = rule });
                }
            }

            Assert.Equal("QuantityMustBeLessOrEqualToMaxQuantity", Key(Add("I1", 5, 3)));
            Assert.Equal("NonExistentItemInAssignation", Key(Add("I9", 1)));
            Assert.Equal("ConsumableItemsCanBeAssignedOnlyToLocationsWithNotUsedRule", Key(Add("I2", 1)));
            Assert.Equal("CannotAssignObsoleteItem", Key(Add("I3", 1)));
            Assert.Equal("CannotHaveQuantityForSerializedItems", Key(Add("I4", 1)));
            Assert.Equal("MaxQuantityCannotBeLessOrEqualThanZero", Key(Add("I4", 0, 0)));
        }
    }
}
