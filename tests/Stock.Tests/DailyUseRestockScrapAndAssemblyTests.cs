using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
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
    /// Scraps made from picks, and the item and assembly rules the daily-use controllers check
    /// before returns, restocks and assemblies.
    /// </summary>
    public class DailyUseRestockScrapAndAssemblyTests
    {
        [Fact]
        public void ScrapTransformTakesItemSerialLotAndCostAllocationFromItsPick()
        {
            var pick = new Pick
            {
                Id = "P1", ItemId = "I1", SerialNumber = "SN1", LotNumber = "LOT1", DeviceId = "D0",
                CostAllocations = new List<PickCostAllocation> { new PickCostAllocation { Order = 0, LevelId = "L0", DefinitionId = "DEF", Value = "Dept" } }
            };
            var service = new ScrapService(new InMemoryPickRepository(pick), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            var scraps = new[] { new Scrap { PickId = "P1", Quantity = 1 }, new Scrap { PickId = "P9", ItemId = "I9", LotNumber = "OLD", Quantity = 2 } };

            using (new Principal(1))
            {
                var result = service.Transform(scraps, "D1").ToArray();

                Assert.Equal(new[] { "I1", null }, result.Select(x => x.ItemId));
                Assert.Equal(new[] { "SN1", null }, result.Select(x => x.SerialNumber));
                Assert.Equal(new[] { "LOT1", null }, result.Select(x => x.LotNumber));
                Assert.All(result, x => Assert.Equal("D1", x.DeviceId));
                Assert.All(result, x => Assert.Equal("tester", x.UserName));
                Assert.Equal("Dept", result[0].CostAllocationPath.Steps.Single().Value);
                Assert.Null(result[1].CostAllocationPath);
            }
        }

        [Fact]
        public void LocationsForReturnFollowTheTypeOfReturnAndSettings()
        {
            var settings = new SettingsView { Id = "S1", AreDurableItemsAllowed = false, IsRecycleActivated = false };
            var service = ItemValidation(settings);

            using (new Principal(1))
            {
                Assert.Null(Key(service.ValidateBeforeGetLocationsForReturn(new PickForReturnView(), "NotUsed", "D1")));
                Assert.Equal("OnlyReturnAsNotUsedIsSupportedByCurrentInstallationType", Key(service.ValidateBeforeGetLocationsForReturn(new PickForReturnView(), "Used", "D1")));
                Assert.Equal("RecycleNotActivated", Key(service.ValidateBeforeGetLocationsForReturn(new PickForReturnView(), "Recycle", "D1")));

                settings.AreDurableItemsAllowed = true;
                Assert.Null(Key(service.ValidateBeforeGetLocationsForReturn(new PickForReturnView(), "Used", "D1")));
                Assert.Equal("ScrapAndMoveOperationsDoNotRequireLocations", Key(service.ValidateBeforeGetLocationsForReturn(new PickForReturnView(), "Scrap", "D1")));
                Assert.Equal("ScrapAndMoveOperationsDoNotRequireLocations", Key(service.ValidateBeforeGetLocationsForReturn(new PickForReturnView(), "Move", "D1")));
            }
        }

        [Fact]
        public void LocationsForRestockNeedAQuantityAndTheConsumableRule()
        {
            var service = ItemValidation(new SettingsView { Id = "S1" },
                new Item { Id = "C1", ExternalId = "C-1", Type = ItemType.Consumable },
                new Item { Id = "T1", ExternalId = "T-1", Type = ItemType.Durable });

            Assert.Equal("InvalidQuantityOnItemLocationsForRestock", Key(service.ValidateBeforeGetLocationsForRestock(new[] { new ItemRestockWithoutOrderView { ItemId = "T1", Quantity = 0 } })));
            Assert.Equal("InvalidAssignmentRuleForConsumableItems", Key(service.ValidateBeforeGetLocationsForRestock(new[]
            {
                new ItemRestockWithoutOrderView { ItemId = "T1", Quantity = 1, Rule = LocationAssignmentRule.Rule20 },
                new ItemRestockWithoutOrderView { ItemId = "C1", Quantity = 1, Rule = LocationAssignmentRule.Rule20 }
            })));
            Assert.Null(Key(service.ValidateBeforeGetLocationsForRestock(new[] { new ItemRestockWithoutOrderView { ItemId = "C1", Quantity = 3, Rule = LocationAssignmentRule.ConsumableRestock } })));
        }

        [Fact]
        public void AssemblyNeedsAnAssemblyItemWithRelationsAndALotForSerializedLotItems()
        {
            var items = new InMemoryItemRepository(
                new Item { Id = "A1", IsAssembly = true },
                new Item { Id = "I1" },
                new Item { Id = "A2", IsAssembly = true, IsSerialized = true, HasLotNumbersTracking = true });
            var service = new AssemblyValidationService(null, null, items, new InMemoryAssemblyItemRelationRepository());

            using (new Principal(1))
            {
                Assert.Equal("ItemDoesNotExist", Key(service.ValidateBeforeCreate("X", null)));
                Assert.Equal("ItemIsNotAssembly", Key(service.ValidateBeforeCreate("I1", null)));
                Assert.Equal("AssemblyWithoutAssemblyItems", Key(service.ValidateBeforeCreate("A1", null)));

                Assert.Equal("LotNumberMissing", Key(service.ValidateBeforePickAssembly(new AssemblyQuantityModelView { ItemId = "A2", LotNumber = " " })));
                Assert.Null(Key(service.ValidateBeforePickAssembly(new AssemblyQuantityModelView { ItemId = "A2", LotNumber = "L1" })));
            }
        }

        [Fact]
        public void StoredBarcodeOfAnItemCanBeUpdatedButNotAddedTwice()
        {
            var stored = new DailyUseCodeEntity { Id = "C1", EntityId = "I1", Code = "4001", CodeType = CodeType.Barcode };
            var service = new DailyUseCodeEntityValidationService(new InMemoryDailyUseCodeEntityRepository(stored),
                new InMemoryItemRepository(new Item { Id = "I1" }), new DailyUseEventSource());

            using (new Principal(1))
            {
                Assert.Null(Key(service.ValidateBeforeUpdate("C1", new DailyUseCodeEntity { Id = "C1", EntityId = "I1", Code = "4002", CodeType = CodeType.Barcode })));
                Assert.Equal("ItemBarCodeExists", Key(service.ValidateBeforeAdd(new DailyUseCodeEntity { Id = "C2", EntityId = "I1", Code = "4003", CodeType = CodeType.Barcode })));
            }
        }

        private static DailyUseItemValidationService ItemValidation(SettingsView settings, params Item[] items) =>
            new DailyUseItemValidationService(new InMemoryItemRepository(items), null, null, null, null, null, null, null,
                new ReadOnlySettingsService(new InMemorySettingsViewRepository(settings)), new DailyUseEventSource());

        private static string Key(EntityValidationResult result) =>
            result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;

        private sealed class InMemoryPickRepository : ServicesInMemoryRepository<Pick>, IPickRepository
        {
            public InMemoryPickRepository(params Pick[] items) : base(items) { }
        }

        private sealed class InMemorySettingsViewRepository : ServicesInMemoryRepository<SettingsView>, ISettingsViewRepository
        {
            public InMemorySettingsViewRepository(params SettingsView[] items) : base(items) { }
        }

        private sealed class InMemoryAssemblyItemRelationRepository : ServicesInMemoryRepository<AssemblyItemRelation>, IAssemblyItemRelationRepository
        {
        }
    }
}
