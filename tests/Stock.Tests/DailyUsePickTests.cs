using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Validation;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// Picks still out for an item on a device, and the prune check, through the daily-use pick
    /// and prune validation services over in-memory repositories.
    /// </summary>
    public class DailyUsePickTests
    {
        [Fact]
        public void PicksForItemListPicksWithQuantityOutNewestFirstAndCapConsumables()
        {
            var now = DateTimeOffset.UtcNow;
            // Pick i was created i hours ago, so P1 is the newest and P9 the oldest.
            var picks = Enumerable.Range(1, 9).Select(i => NewPick("P" + i, "D1", 2, now.AddHours(-i))).ToList();
            // P1 (the newest) is fully returned, P2 half returned; P10 is on another device.
            picks[0].ReturnedQuantities.Add(new ReturnedQuantity { PickId = "P1", Quantity = 2 });
            // P2 keeps 1 of its 2 still out.
            picks[1].ReturnedQuantity = 1;
            picks[1].CostAllocations.Add(new PickCostAllocation { LevelId = "L0", LevelName = "Machine", DefinitionValue = "M-7", IsPhysical = true });
            picks.Add(NewPick("P10", "D2", 2, now));

            var service = new DailyUsePickService(new InMemoryPickRepository(picks.ToArray()), null, null, null, null, null, null, null, null, null, null, null,
                new InMemoryItemRepository(new Item { Id = "I1", Type = ItemType.Consumable }), null, null, null, null,
                new InMemorySettingsViewRepository(new SettingsView { Id = "S" }), null, null, null, null, null, new Eldatix.TorvaNia.Infrastructure.Data.ObjectCopier());

            var views = service.GetPicksForItem("I1", "D1").ToArray();

            // P1 is fully returned and P10 is on D2, so both are dropped. The consumable cap then
            // ends the list at seven, leaving out the oldest, P9.
            Assert.Equal(new[] { "P2", "P3", "P4", "P5", "P6", "P7", "P8" }, views.Select(x => x.Id));
            Assert.Equal(1, views[0].Quantity);
            // The physical cost allocation's value and level name are carried onto the view.
            Assert.Equal("M-7", views[0].DefinitionValue);
            Assert.Equal("Machine", views[0].LevelName);
            // P3 has no cost allocation, so it has no level.
            Assert.Null(views[1].LevelId);
        }

        [Fact]
        public void CostAllocationPathsMarkOnlyTheirOwnPhysicalStep()
        {
            var machine = NewPick("P1", "D1", 1, DateTimeOffset.UtcNow);
            machine.CostAllocations.Add(new PickCostAllocation { Order = 0, LevelId = "L0", Value = "Plant" });
            machine.CostAllocations.Add(new PickCostAllocation { Order = 1, LevelId = "L1", Value = "M-7", IsPhysical = true });
            var order = NewPick("P2", "D1", 1, DateTimeOffset.UtcNow);
            order.CostAllocations.Add(new PickCostAllocation { Order = 0, LevelId = "L0", Value = "Plant" });
            order.CostAllocations.Add(new PickCostAllocation { Order = 1, LevelId = "L2", Value = "O-1" });

            // Picks are grouped by their cost allocation key, and each path's Id is that key.
            var paths = new[] { machine, order }.GroupBy(x => x.CostAllocations.GetKey()).CreateCostAllocationsPaths()
                .ToDictionary(x => x.Id, x => x.Steps.Select(step => step.IsPhysical).ToArray());

            Assert.Equal(new[] { false, true }, paths[machine.CostAllocations.GetKey()]);
            // Both paths reach a step at order 1, but only the machine path has the physical flag.
            Assert.Equal(new[] { false, false }, paths[order.CostAllocations.GetKey()]);
        }

        [Fact]
        public void PruneOfUnknownItemIsRefused()
        {
            // Only the item repository is given, and I2 is not in it.
            var service = new DailyUsePruneValidationService(null, null, new InMemoryItemRepository(new Item { Id = "I1" }), new DailyUseEventSource());

            var result = service.ValidateBeforePrune("D1", "I2");

            Assert.True(result.IsCritical);
            Assert.Equal("ItemDoesNotExist", result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey);
        }

        /// <summary>
        /// The lists start empty so that tests can add returns and cost allocations.
        /// </summary>
        private static Pick NewPick(string id, string deviceId, int quantity, DateTimeOffset createdOn) => new Pick
        {
            Id = id, ItemId = "I1", DeviceId = deviceId, Quantity = quantity, CreatedOn = createdOn, UserName = "u",
            ReturnedQuantities = new List<ReturnedQuantity>(), CostAllocations = new List<PickCostAllocation>()
        };

        private sealed class InMemoryPickRepository : ServicesInMemoryRepository<Pick>, IPickRepository
        {
            public InMemoryPickRepository(params Pick[] items) : base(items) { }
        }

        private sealed class InMemorySettingsViewRepository : ServicesInMemoryRepository<SettingsView>, ISettingsViewRepository
        {
            public InMemorySettingsViewRepository(params SettingsView[] items) : base(items) { }
        }
    }
}
