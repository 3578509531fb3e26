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
        /// <summary>
        /// The key of the first critical message, or null when the result is not critical, so
        /// comparing against a key also fails when validation passes.
        /// </summary>
        private static string Key(EntityValidationResult result) =>
            result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;

        [Fact]
        public void ItemCategoryNeedsNameAnExistingParentAndNoItemsBelowToBeDeleted()
        {
            var root = new ItemCategory { Id = "C1", Name = "Tools" };
            // The item sits on the child, not on the root.
            var child = new ItemCategory { Id = "C2", Name = "Drills", ParentId = "C1", Items = new[] { new Item { Id = "I1" } } };
            // C1 holds no item itself. Its deletion is refused only because of the item on this
            // child, so the check looks at items below the category.
            root.Children = new[] { child };
            var service = new ItemCategoryValidationService(new InMemoryItemCategoryRepository(root, child), StockEventSource.AdministrationLog);

            // A category with no name fails on the name before its parent is checked.
            Assert.Equal("MissingName", Key(service.ValidateBeforeAdd(new ItemCategory { Id = "C3" })));
            // C9 is not in the repository; only C1 and C2 are.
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

            // Each validation runs under principal 1, disposed when it returns. Every call reuses
            // assignment id A1 and location L1.
            EntityValidationResult Add(string item, int quantity, int? max = null, LocationAssignmentRule rule = LocationAssignmentRule.AnyLocation)
            {
                using (new Principal(1))
                {
                    return service.ValidateBeforeAdd(new ItemLocationAssignment { Id = "A1", ItemId = item, LocationId = "L1", Quantity = quantity, MaxQuantity = max, Rule = rule });
                }
            }

            // I1 is a released durable item, so only quantity 5 above the maximum of 3 fails here.
            Assert.Equal("QuantityMustBeLessOrEqualToMaxQuantity", Key(Add("I1", 5, 3)));
            Assert.Equal("NonExistentItemInAssignation", Key(Add("I9", 1)));
            // The default rule AnyLocation is enough to refuse a consumable item.
            Assert.Equal("ConsumableItemsCanBeAssignedOnlyToLocationsWithNotUsedRule", Key(Add("I2", 1)));
            Assert.Equal("CannotAssignObsoleteItem", Key(Add("I3", 1)));
            // I4 is serialized, so any quantity above zero is refused.
            Assert.Equal("CannotHaveQuantityForSerializedItems", Key(Add("I4", 1)));
            // With quantity 0 the serialized-quantity rule is not hit and 0 does not exceed the
            // maximum of 0, so only the zero maximum is reported.
            Assert.Equal("MaxQuantityCannotBeLessOrEqualThanZero", Key(Add("I4", 0, 0)));
        }
            [Fact]
        public void SerializedInstanceStatusAndSerialNumberRules()
        {
            var serialized = new Item { Id = "I1", IsSerialized = true };
            var plain = new Item { Id = "I2" };
            var location = new StockLocation { Id = "L1" };
            var stored = new SerializedItemInstance { Id = "S1", ItemId = "I1", SerialNumber = "SN1", StockLocationId = "L1", InstanceStatus = SerializedInstanceStatus.Available };
            var service = new SerializedItemInstanceValidationService(new InMemorySerializedItemInstanceRepository(stored),
                new InMemoryItemRepository(serialized, plain), new InMemoryStockLocationRepository(location),
                new InMemoryCustomFieldRepository(), new InMemoryCustomFieldListItemRepository(), StockEventSource.AdministrationLog);

            // A copy of the stored S1 that differs only in status and location, so each update
            // changes nothing else.
            SerializedItemInstance Changed(SerializedInstanceStatus status, string locationId) =>
                new SerializedItemInstance { Id = "S1", ItemId = "I1", SerialNumber = "SN1", StockLocationId = locationId, InstanceStatus = status };

            using (new Principal(1))
            {
                // An instance in a device may not become used or unavailable; outside a device, or unchanged, it may.
                Assert.Equal("CannotSetStatusWhenInstanceIsInDevice", Key(service.ValidateBeforeUpdate("S1", Changed(SerializedInstanceStatus.Used, "L1"))));
                // With no location the instance is outside a device, and Used is accepted.
                Assert.False(service.ValidateBeforeUpdate("S1", Changed(SerializedInstanceStatus.Used, null)).IsCritical);
                // Available is the stored status, so keeping it at L1 is no change and passes.
                Assert.False(service.ValidateBeforeUpdate("S1", Changed(SerializedInstanceStatus.Available, "L1")).IsCritical);

                // SN1 already belongs to S1.
                Assert.Equal("SerialNumberMustBeUnique", Key(service.ValidateBeforeAdd(new SerializedItemInstance { Id = "S2", ItemId = "I1", SerialNumber = "SN1" })));
                Assert.Equal("CannotAssignSerialedInstanceToNonSerializedItem", Key(service.ValidateBeforeAdd(new SerializedItemInstance { Id = "S2", ItemId = "I2", SerialNumber = "SN2" })));
                // SN2 is unused and I2 is not involved, so only the unknown location L9 fails.
                Assert.Equal("NonExistentLocationInAssignation", Key(service.ValidateBeforeAdd(new SerializedItemInstance { Id = "S2", ItemId = "I1", SerialNumber = "SN2", StockLocationId = "L9" })));
            }
        }
    }
}
