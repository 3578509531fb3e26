using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Validation;
using TorvaNia.Services.Tests;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// The daily-use events that picks produce, filled by the services' own extensions, and the
    /// daily-use validation rules that need no other service.
    /// </summary>
    public class ServicesADailyUseEventTests
    {
        /// <summary>
        /// Percentage usage cost, service calibration and cost allocation all land on one pick
        /// event; a non-percentage structure gives no event at all.
        /// </summary>
        [Fact]
        public void PickUsageCostEventCarriesCostServiceVendorAndCostAllocation()
        {
            var device = new Device { Id = "D1", Name = "Crib", StockId = "S1", Stock = new Eldatix.TorvaNia.Stock.Stock { Id = "S1", Name = "Main" } };
            var item = new Item
            {
                Id = "I1", Name = "Drill", Type = ItemType.Durable, StandardCost = 50,
                UsageCost = new UsageCost { Structure = UsageCostStructure.Percentage, Cost = 20 },
                HasServiceCalibration = true,
                ServiceCalibration = new ServiceCalibration { ServiceVendorId = "V2", Price = 10, Code = "SC1" },
                Translations = new List<ItemTranslation>(), CustomFieldValues = new List<ItemCustomFieldValue>()
            };
            var pick = new Pick
            {
                ItemId = "I1", DeviceId = "D1", Quantity = 3,
                CostAllocations = new List<PickCostAllocation> { new PickCostAllocation { Order = 0, LevelId = "L0", Value = "Dept", IsPhysical = true } }
            };
            var serviceVendor = new VendorSettings { Id = "V2", VendorId = "B2", Name = "Calibration", CurrencyRationFrom = 2, CurrencyRationTo = 5 };

            using (new Principal(1))
            {
                // 20% of the standard cost 50 is 10 per unit, so 3 picked cost 30; the calibration
                // price 10 at the vendor's ratio of 2 to 5 gives 25.
                var e = pick.CreateUsageCostEvent(device, item, null, null, new SettingsView(), null, serviceVendor,
                    new Dictionary<string, CustomFieldView>(), null);

                Assert.Equal(EventType.UseItem, e.Type);
                Assert.Equal(30m, e.UsageCost);
                Assert.Equal("Main", e.StockName);
                Assert.Equal("Calibration", e.ServiceVendorName);
                Assert.Equal(25m, e.ServicePrice);
                // The allocation at order 0 fills level 0, and because it is physical it also
                // becomes the physical level.
                Assert.Equal("L0", e.Level0Id);
                Assert.Equal("L0", e.PhysicalLevelId);
            }

            // With an hourly structure the same pick produces no usage cost event, so null comes
            // back.
            item.UsageCost.Structure = UsageCostStructure.Hourly;
            Assert.Null(pick.CreateUsageCostEvent(device, item, null, null, new SettingsView(), null, serviceVendor, null, null));
        }
    
        [Fact]
        public void LocationInventoryNeedsDistinctAssignments()
        {
            var inventory = new InventoryValidationService(new InMemoryInventoryRepository(), new InMemoryDeviceRepository(), null, StockEventSource.AdministrationLog);
            var service = new LocationInventoryValidationService(inventory, null, StockEventSource.AdministrationLog);

            // An empty assignment list counts as a nonexistent assignment.
            Assert.Equal("CannotCreateInventoryForNonExistentAssignment", Key(service.ValidateBeforeCreate("D1", new string[0])));
            // A1 appears twice, so the whole request is rejected even though each id on its own is
            // valid.
            Assert.Equal("CannotCreateInventoryForDuplicatedAssignment", Key(service.ValidateBeforeCreate("D1", new[] { "A1", "A2", "A1" })));
        }

        [Fact]
        public void ALocationInventoryWithoutTransactionIdIsStoredUnderTheIdItReturns()
        {
            string storedTransactionId = null;
            var inventories = new InterfaceFake<IInventoryService>((name, args) =>
            {
                if (name != "Create") return null;
                // The fifth argument of Create is the transaction id handed to the inventory
                // service.
                storedTransactionId = (string)args[4];
                return new[] { new Inventory { Id = "I1", TransactionId = storedTransactionId } };
            });
            var transformation = new InterfaceFake<IInventoryTransformationService>((name, args) =>
                new[] { new ClientInventory { Id = "I1", InventoryItems = new[] { new ClientInventoryItem { ItemId = "X" } } } }.AsQueryable());
            var service = new LocationInventoryService(inventories.Object, transformation.Object, new InterfaceFake<IDailyUseItemLocationAssignmentService>().Object,
                new InterfaceFake<IDailyUseSerializedItemInstanceService>().Object, null, null, null, null);

            // An empty transaction id is passed, so the returned one must have been generated by
            // the service.
            var created = service.Create("A1", "D1", "ann", "");

            // Finish looks the inventory up by the returned id, so the stored one must be the same.
            Assert.False(string.IsNullOrWhiteSpace(created.TransactionId));
            Assert.Equal(created.TransactionId, storedTransactionId);
        }

        /// <summary>
        /// Null when nothing is critical; otherwise the key of the first critical message.
        /// </summary>
        private static string Key(EntityValidationResult result) =>
            result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;

        private sealed class InMemoryInventoryRepository : ServicesInMemoryRepository<Inventory>, IInventoryRepository
        {
        }
    }
}
