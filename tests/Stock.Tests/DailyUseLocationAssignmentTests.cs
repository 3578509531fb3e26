using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Validation;
using TorvaNia.Services.Tests;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// Daily-use item location assignments: saving and deleting the local copy, the merge of local
    /// copies with the synchronized assignments, the assignment validation rules, the quantity rules
    /// of ItemLocationQuantityService and the manipulation groups of the location lists, on
    /// in-memory repositories.
    /// </summary>
    public class DailyUseLocationAssignmentTests
    {
        /// <summary>
        /// Undelete clears IsDeleted on the stored object itself, so a test holding that object
        /// sees the change. It returns false when no item has the id.
        /// </summary>
        private sealed class InMemoryDailyUseItemLocationAssignmentRepository : ServicesInMemoryRepository<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentRepository
        {
            public InMemoryDailyUseItemLocationAssignmentRepository(params DailyUseItemLocationAssignment[] items) : base(items) { }

            public bool Undelete(string id)
            {
                var item = Get(id);
                if (item != null) item.IsDeleted = false;
                return item != null;
            }
        }

        private sealed class InMemoryItemLocationQuantityRepository : ServicesInMemoryRepository<ItemLocationQuantity>, IItemLocationQuantityRepository
        {
            public InMemoryItemLocationQuantityRepository(params ItemLocationQuantity[] items) : base(items) { }
        }

        private sealed class InMemoryDailyUseSerializedItemInstanceRepository : ServicesInMemoryRepository<DailyUseSerializedItemInstance>, IDailyUseSerializedItemInstanceRepository { }

        private sealed class InMemoryDailyUseStockLocationRepository : ServicesInMemoryRepository<DailyUseStockLocation>, IDailyUseStockLocationRepository { }

        private sealed class InMemoryDailyUseStorageModuleRepository : ServicesInMemoryRepository<DailyUseStorageModule>, IDailyUseStorageModuleRepository { }

        private sealed class InMemoryStorageModuleRepository : ServicesInMemoryRepository<StorageModule>, IStorageModuleRepository { }

        /// <summary>
        /// Overload for tests that need no serialized instances, no storage devices and no location
        /// service. The location service is passed as null.
        /// </summary>
        private static DailyUseItemLocationAssignmentService CreateService(InMemoryDailyUseItemLocationAssignmentRepository local,
            InMemoryItemLocationAssignmentRepository server, InMemoryItemLocationQuantityRepository quantities, params Item[] items)
        {
            return CreateService(local, server, quantities, new InMemorySerializedItemInstanceRepository(), new InMemoryStorageDeviceRepository(), null, items);
        }

        private static DailyUseItemLocationAssignmentService CreateService(InMemoryDailyUseItemLocationAssignmentRepository local,
            InMemoryItemLocationAssignmentRepository server, InMemoryItemLocationQuantityRepository quantities,
            InMemorySerializedItemInstanceRepository serialized, InMemoryStorageDeviceRepository storageDevices, DailyUseStockLocationService locations, params Item[] items)
        {
            // One item repository is shared by the assignment service and the serialized-instance
            // service, so both see the same items.
            var itemRepository = new InMemoryItemRepository(items);
            // The daily-use serialized instance repository starts empty, so serial numbers can
            // only come from the synchronized instances passed in as serialized.
            var serializedService = new DailyUseSerializedItemInstanceService(new InMemoryDailyUseSerializedItemInstanceRepository(), itemRepository, locations, serialized, null, new ObjectCopier());
            return new DailyUseItemLocationAssignmentService(local, server, itemRepository, storageDevices,
                null, locations, quantities, serializedService, null, null, new ItemLocationIteratorService(), null, null, null, new ObjectCopier());
        }

        [Fact]
        public void GetViewTakesThePendingLocalCopyOrElseTheNewerServerQuantityAndAddsSerializedInstances()
        {
            // The quantity record below is linked to this version 3, while the local copy was made
            // from version 2.
            var server = new ItemLocationAssignment { Id = "A1", ItemId = "I1", LocationId = "L1", Rule = LocationAssignmentRule.Any, MaxQuantity = 10, Version = 3 };
            var servers = new InMemoryItemLocationAssignmentRepository(server,
                new ItemLocationAssignment { Id = "A2", ItemId = "I1", LocationId = "L1", Rule = LocationAssignmentRule.Recycled, Version = 1 });
            // The local copy is not pending synchronization yet, so the first lookups treat it as
            // stale against the server's newer version.
            var local = new DailyUseItemLocationAssignment { Id = "A1", ItemId = "I1", LocationId = "L1", Rule = LocationAssignmentRule.Any, Quantity = 6, LinkedEntityVersion = 2, Version = 9 };
            var quantities = new InMemoryItemLocationQuantityRepository(
                new ItemLocationQuantity { Id = "Q1", ItemLocationAssignmentId = "A1", ItemLocationAssignment = server, LinkedEntityVersion = 3, Quantity = 4 });
            var serialized = new InMemorySerializedItemInstanceRepository(
                new SerializedItemInstance { Id = "S1", ItemId = "I1", StockLocationId = "L1", SerialNumber = "SN1", InstanceStatus = SerializedInstanceStatus.Available });
            var service = CreateService(new InMemoryDailyUseItemLocationAssignmentRepository(local), servers, quantities, serialized, new InMemoryStorageDeviceRepository(), null, new Item { Id = "I1" });

            // Two rules on the location: without a rule there is no single view.
            Assert.Null(service.GetView("D1", "I1", "L1", null));

            // The server's version 3 beats the copy made from version 2; the copy's own version is kept for editing.
            var view = service.GetView("D1", "I1", "L1", LocationAssignmentRule.Any);
            // 4 from the server's quantity record plus 1 for the one available serialized instance
            // SN1 gives 5. The version 9 comes from the local copy.
            Assert.Equal(("A1", 4 + 1, (int?)10, (int?)9, "SN1"), (view.Id, view.Quantity, view.MaxQuantity, view.Version, string.Join(",", view.SerialNumbers)));

            // Once the copy is pending, its quantity 6 wins over the server's 4. The serialized
            // instance still adds 1, giving 7.
            local.PendingSynchronization = true;
            Assert.Equal(6 + 1, service.GetView("D1", "I1", "L1", LocationAssignmentRule.Any).Quantity);

            // A pending deletion hides the server's copy.
            local.IsDeleted = true;
            Assert.Null(service.GetView("D1", "I1", "L1", LocationAssignmentRule.Any));
        }

        [Fact]
        public void AddTakesTheServerAssignmentsIdAndDeleteMarksTheCopyAndDropsItsQuantity()
        {
            var server = new InMemoryItemLocationAssignmentRepository(
                new ItemLocationAssignment { Id = "A1", ItemId = "I1", LocationId = "L1", Rule = LocationAssignmentRule.Any, Version = 4 });
            var local = new InMemoryDailyUseItemLocationAssignmentRepository();
            var quantities = new InMemoryItemLocationQuantityRepository(new ItemLocationQuantity { Id = "Q1", ItemLocationAssignmentId = "A1" });
            // The item is serialized, which is why the stored quantity ends at 0 instead of the 5
            // passed to Add.
            var service = CreateService(local, server, quantities, new Item { Id = "I1", IsSerialized = true });

            using (new Principal(1))
            {
                // No Id is given. The copy takes A1 and version 4 from the server assignment with
                // the same item, location and rule.
                service.Add(new DailyUseItemLocationAssignment { ItemId = "I1", LocationId = "L1", Rule = LocationAssignmentRule.Any, Quantity = 5 });
                var stored = local.Items.Single();
                // Serialized items keep quantity 0; a missing change reason becomes Other.
                Assert.Equal(("A1", (int?)4, 0, (ChangeReason?)ChangeReason.Other), (stored.Id, stored.LinkedEntityVersion, stored.Quantity, stored.ChangeReason));

                // Delete keeps the record and only marks it deleted, but it removes the quantity
                // records that point at A1.
                Assert.True(service.Delete("A1"));
                Assert.True(stored.IsDeleted);
                Assert.Empty(quantities.Items);

                // Adding the same item, location and rule again reuses the deleted record.
                service.Add(new DailyUseItemLocationAssignment { ItemId = "I1", LocationId = "L1", Rule = LocationAssignmentRule.Any });
                // Single proves that no second record was added beside the deleted one.
                Assert.False(local.Items.Single().IsDeleted);
            }
        }

        [Fact]
        public void UpdateQuantityCreatesTheCopyOnceThenRaisesMaxOnlyOnWithdrawalAndStampsRestockOnDeposit()
        {
            var server = new InMemoryItemLocationAssignmentRepository(new ItemLocationAssignment { Id = "A1", ItemId = "I1", LocationId = "L1", Version = 7 });
            var local = new InMemoryDailyUseItemLocationAssignmentRepository();
            var quantities = new InMemoryItemLocationQuantityRepository();
            // The quantity service shares the local and server repositories with the assignment
            // service it wraps.
            var service = new ItemLocationQuantityService(quantities, local, server, CreateService(local, server, quantities, new Item { Id = "I1" }));
            var view = new ItemLocationAssignmentView { Id = "A1", ItemId = "I1", LocationId = "L1", Quantity = 2, MaxQuantity = 5, LotNumber = "LOT1" };

            // The first update creates the copy, linked to server version 7. The maximum 5 comes
            // from the view.
            service.UpdateQuantity(view, 0, ChangeReason.ManualWithdrawal);
            var copy = local.Items.Single();
            // An empty location loses its lot.
            Assert.Equal(("A1", 0, (int?)5, (string)null, (int?)7), (copy.Id, copy.Quantity, copy.MaxQuantity, copy.LotNumber, copy.LinkedEntityVersion));

            // A withdrawal of 8 with a maximum of 5 raises the maximum to 8. Withdrawals never set
            // LastRestock.
            service.UpdateQuantity(view, 8, ChangeReason.ManualWithdrawal, "LOT2");
            Assert.Equal((8, (int?)8, "LOT2"), (copy.Quantity, copy.MaxQuantity, copy.LotNumber));
            Assert.Null(copy.LastRestock);

            // The view still says a maximum of 5, and a deposit does not raise it, so the copy
            // gets 5 back under a quantity of 9. Without a lot argument, LOT2 is kept. No second
            // copy is created.
            service.UpdateQuantity(view, 9, ChangeReason.ItemDeposited);
            Assert.Single(local.Items);
            Assert.Equal((9, (int?)5, "LOT2"), (copy.Quantity, copy.MaxQuantity, copy.LotNumber));
            Assert.NotNull(copy.LastRestock);
        }

        [Fact]
        public void AssignmentValidationChecksQuantitiesRulesAndPackagesAgainstTheAssignmentsStoredOnTheLocation()
        {
            // Picks are counted in packages, which makes I1's package quantity of 2 apply to
            // location quantities.
            var device = new Device { Id = "D1", DeviceSettings = new DeviceSettings { PickQuantityType = QuantityType.Packages } };
            var storageDevices = new InMemoryStorageDeviceRepository(new StorageDevice { Id = "S1", DeviceId = "D1", Device = device, Name = "Cabinet",
                Capabilities = StorageDeviceCapability.AllowOnlyOneItemTypePerLocation });
            var locations = new DailyUseStockLocationService(new InMemoryDailyUseStockLocationRepository(),
                new InMemoryStockLocationRepository(new StockLocation { Id = "L1", Name = "A-01", StorageDeviceId = "S1" }), storageDevices, new InMemoryStorageModuleRepository(),
                new DailyUseStorageModuleService(new InMemoryDailyUseStorageModuleRepository(), storageDevices, new InMemoryStorageModuleRepository(), new ObjectCopier()), new ObjectCopier());
            // This is the assignment already on L1 that the new entries are checked against. Its
            // maximum is 10.
            var stored = new ItemLocationAssignment { Id = "A1", ItemId = "I1", LocationId = "L1", Rule = LocationAssignmentRule.Any, MaxQuantity = 10, Version = 1 };
            var local = new InMemoryDailyUseItemLocationAssignmentRepository();
            var items = new Item[] { new Item { Id = "I1", PackageQuantity = 2 }, new Item { Id = "I2", Type = ItemType.Consumable } };
            var service = CreateService(local, new InMemoryItemLocationAssignmentRepository(stored),
                new InMemoryItemLocationQuantityRepository(new ItemLocationQuantity { Id = "Q1", ItemLocationAssignmentId = "A1", LinkedEntityVersion = 1, Quantity = 4 }),
                new InMemorySerializedItemInstanceRepository(), storageDevices, locations, items);
            var validation = new DailyUseItemLocationAssignmentValidationService(service, local, new InMemoryItemRepository(items), locations,
                new InMemoryDailyUseSerializedItemInstanceRepository(), null, StockEventSource.DailyUseInstanceLog);

            // Returns the key of the first critical message, or null when the entity passes.
            string Key(string id, string itemId, LocationAssignmentRule rule, int quantity, int? maxQuantity)
            {
                var entity = new DailyUseItemLocationAssignment { Id = id, ItemId = itemId, LocationId = "L1", Rule = rule, Quantity = quantity, MaxQuantity = maxQuantity };
                var result = validation.ValidateBeforeAddOrUpdateMany(new[] { entity })[entity];
                return result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;
            }

            using (new Principal(1))
            {
                // The quantity record is linked to version 1, matching the stored assignment, so
                // its quantity 4 shows in the view.
                Assert.Equal(4, service.GetEntitiesIncludedViews("D1").Single().Quantity);
                // 6 is within the maximum of 10 and a multiple of the package quantity 2.
                Assert.Null(Key("A1", "I1", LocationAssignmentRule.Any, 6, 10));
                Assert.Equal("QuantityMustBeLessOrEqualToMaxQuantity", Key("A1", "I1", LocationAssignmentRule.Any, 12, 10));
                // 5 is not a multiple of the package quantity 2.
                Assert.Equal("LocationQuantityMustBeMultipleOfPackageQuantity", Key("A1", "I1", LocationAssignmentRule.Any, 5, 10));
                // No Id, but the same item, location and rule as A1, so this counts as a second
                // assignment instead of an update.
                Assert.Equal("ItemCanBeAssignedToOneLocationWithSameRuleOnlyOnce", Key(null, "I1", LocationAssignmentRule.Any, 2, 10));
                // A different rule is allowed, but its maximum 12 must match the 10 already stored
                // for the item on this location.
                Assert.Equal("PhysicalMaxQuantityIsDifferent", Key(null, "I1", LocationAssignmentRule.Recycled, 2, 12));
                Assert.Equal("ConsumableItemsCanBeAssignedOnlyToLocationsWithNotUsedRule", Key(null, "I2", LocationAssignmentRule.Any, 0, null));
                // L9 is not a stock location, and that is the only message produced.
                Assert.Equal("NonExistentLocationInAssignation", validation.ValidateBeforeAddOrUpdateMany(new[] { new DailyUseItemLocationAssignment { ItemId = "I1", LocationId = "L9" } }).Single().Value.Messages.Single().MessageKey);
            }
        }

        /// <summary>
        /// z sets the position along Z and height sets the dimension along Y. Capabilities are
        /// carried as a long.
        /// </summary>
        private static ItemLocationForWithdrawListView Location(string id, string storageDevice, string manufacturer, StorageDeviceCapability capabilities,
            int z = 0, int height = 0, bool open = false, bool coil = false)
        {
            return new ItemLocationForWithdrawListView
            {
                LocationId = id, LocationName = id, ItemId = "I1", StorageDeviceId = storageDevice, StorageModuleName = "M1",
                StorageDeviceManufacturer = manufacturer, Capabilities = (long)capabilities, IsOpenStorageDevice = open, IsCoilStorageDevice = coil,
                LocationPosition = new Dimension { Z = z }, LocationDimension = new Dimension { Y = height }
            };
        }

        [Fact]
        public void WithdrawListsGroupDispenseDevicesAndAdjacentCarouselLocationsAndListControlledCabinetsFirst()
        {
            // Two dispense locations on the same device share one group.
            var vend = new[] { Location("V1", "S1", "Vend", StorageDeviceCapability.Dispense), Location("V2", "S1", "Vend", StorageDeviceCapability.Dispense) };
            // Dispense locations of this manufacturer get no group at all.
            var excluded = new[] { Location("E1", "S2", "MegaStore", StorageDeviceCapability.Dispense), Location("E2", "S2", "MegaStore", StorageDeviceCapability.Dispense) };
            // 102 mm are 4 positions: Z 10 touches Z 14, Z 30 touches nothing.
            var carousel = new[] { Location("T1", "S3", "AutoCribTX750", 0, 10, 102), Location("T2", "S3", "AutoCribTX750", 0, 14, 51), Location("T3", "S3", "AutoCribTX750", 0, 30, 51) };
            var service = new ItemLocationIteratorService();

            // All locations go through one call, yet groups never span devices: vend and carousel
            // stay apart.
            service.CalculateGroupIDs(vend.Concat(excluded).Concat(carousel).ToArray());

            Assert.NotNull(vend[0].ManipulationGroupId);
            Assert.Equal(vend[0].ManipulationGroupId, vend[1].ManipulationGroupId);
            Assert.All(excluded, x => Assert.Null(x.ManipulationGroupId));
            Assert.NotNull(carousel[0].ManipulationGroupId);
            Assert.Equal(carousel[0].ManipulationGroupId, carousel[1].ManipulationGroupId);
            Assert.NotEqual(vend[0].ManipulationGroupId, carousel[0].ManipulationGroupId);
            // T3 touches no other location, and a lone location gets no group.
            Assert.Null(carousel[2].ManipulationGroupId);

            var ordered = service.OrderLocations(new[]
            {
                Location("O1", "S4", "Shelf", 0, open: true), Location("C1", "S5", "Coil", 0, coil: true, open: true), Location("K1", "S6", "Cabinet", 0)
            }).Select(x => x.LocationId);
            // The closed cabinet comes first, then the coil, then the open shelf.
            Assert.Equal(new[] { "K1", "C1", "O1" }, ordered);
        }
    }
}
