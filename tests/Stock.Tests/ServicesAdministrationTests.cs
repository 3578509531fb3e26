using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.Client.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Administration;
using Eldatix.TorvaNia.Stock.Services.Transformation;
using Xunit;

namespace Stock.Tests
{
    // The administration's daily-use sync and transformation rules, on in-memory repositories.
    public class ServicesAdministrationTests
    {
        private sealed class InMemoryCodeEntityRepository : ServicesInMemoryRepository<CodeEntity>, ICodeEntityRepository { }
        private sealed class InMemoryPickRepository : ServicesInMemoryRepository<Pick>, IPickRepository { }
        private sealed class InMemoryReturnedQuantityRepository : ServicesInMemoryRepository<ReturnedQuantity>, IReturnedQuantityRepository { }
        private sealed class InMemoryPickListItemRelationRepository : ServicesInMemoryRepository<PickListItemRelation>, IPickListItemRelationRepository { }

        private sealed class InMemoryTranslationEntryRepository : ITranslationEntryRepository
        {
            public readonly System.Collections.Generic.List<TranslationEntry> Items = new System.Collections.Generic.List<TranslationEntry>();
            public IQueryable<TranslationEntry> Get() => Items.AsQueryable();
            /// <summary>
            /// SingleOrDefault throws if two entries share culture and text, so Add must never be
            /// called twice with the same pair.
            /// </summary>
            public TranslationEntry Get(string cultureCode, string translation) => Items.SingleOrDefault(x => x.CultureCode == cultureCode && x.Translation == translation);
            public TranslationEntry Add(string cultureCode, string translation)
            {
                // Ids are count + 1, so the first entry gets 1; they stay unique only because
                // nothing is ever removed.
                var entry = new TranslationEntry { InternalId = Items.Count + 1, CultureCode = cultureCode, Translation = translation };
                Items.Add(entry);
                return entry;
            }
            public TranslationEntry Find(string id) => null;
        }

        [Fact]
        public void DailyUseBarcodeUpdatesTheItemAndIsStoredOnce()
        {
            var item = new Item { Id = "I1" };
            var codes = new InMemoryCodeEntityRepository();
            var service = new AdministrationCodeEntityService(codes, new InMemoryItemRepository(item), new ObjectCopier());
            var barcode = new DailyUseCodeEntity { Id = "C1", EntityType = "Item", EntityId = "I1", CodeType = CodeType.Barcode, Code = "4711" };

            // The first barcode arrives with no list of changed properties.
            service.HandleDailyUseEntity(barcode, null);
            // The same code sent again under another id is matched by its content and not added twice.
            service.HandleDailyUseEntity(new DailyUseCodeEntity { Id = "C2", EntityType = "Item", EntityId = "I1", CodeType = CodeType.Barcode, Code = "4711" }, new[] { nameof(CodeEntity.Code) });

            // Storing a barcode code entity also copies the code onto the item's vendor item.
            Assert.Equal("4711", item.VendorItem.BarCode);
            // The stored entity keeps the first id, C1, not the id of the resent copy.
            Assert.Equal("C1", Assert.Single(codes.Items).Id);
        }

        [Fact]
        public void DurablePickedQuantitiesSubtractReturns()
        {
            var picks = new InMemoryPickRepository();
            picks.Items.Add(new Pick { Id = "P1", DeviceId = "D1", ItemId = "I1", Quantity = 5, ReturnedQuantity = 1 });
            picks.Items.Add(new Pick { Id = "P2", DeviceId = "D1", ItemId = "I2", Quantity = 1, ReturnedQuantity = 1 });
            var returned = new InMemoryReturnedQuantityRepository();
            returned.Items.Add(new ReturnedQuantity { Id = "R1", PickId = "P1", Quantity = 2 });
            var service = new AdministrationPickService(picks, null, new InMemoryPickListItemRelationRepository(), returned, new InMemoryItemRepository(), new ObjectCopier());

            // Quantities are asked for per (device, item) pair; a pair with nothing outstanding
            // yields no result entry.
            var result = service.GetDurableItemsPickedQuantities(new[] { ("D1", "I1"), ("D1", "I2") });

            // 5 picked, 1 returned on the pick and 2 in return records: 2 are still out; I2 is fully back.
            Assert.Equal(("D1", "I1", 2), Assert.Single(result));
        }

        [Fact]
        public void ItemTranslationReusesTheSharedEntry()
        {
            var entries = new InMemoryTranslationEntryRepository();
            var existing = entries.Add("de-DE", "Bohrer");
            var service = new ItemTranslationTransformationService(entries);

            // The same culture and text already has an entry, so the translation points at it
            // instead of adding one.
            var reused = service.Transform(new ClientItemTranslation { Id = "T1", ItemId = "I1", CultureCode = "de-DE", Translation = "Bohrer" });
            var created = service.Transform(new ClientItemTranslation { Id = "T2", ItemId = "I1", CultureCode = "en-US", Translation = "Drill" });

            Assert.Equal(existing.InternalId, reused.TranslationEntryInternalId);
            // Only the en-US translation added an entry: the de-DE one from the setup plus this
            // one.
            Assert.Equal(2, entries.Items.Count);
            Assert.Equal(entries.Get("en-US", "Drill").InternalId, created.TranslationEntryInternalId);
        }

        private sealed class InMemoryInventoryRepository : ServicesInMemoryRepository<Inventory>, IInventoryRepository { }
        private sealed class InMemoryItemTranslationRepository : ServicesInMemoryRepository<ItemTranslation>, IItemTranslationRepository { }
        private sealed class InMemoryItemCustomFieldValueRepository : ServicesInMemoryRepository<ItemCustomFieldValue>, IItemCustomFieldValueRepository { }
        private sealed class InMemoryServiceCalibrationRepository : ServicesInMemoryRepository<ServiceCalibration>, IServiceCalibrationRepository { }

        [Fact]
        public void InventoryCountSheetListsOpenLinesAndStoresTheirExpectedQuantity()
        {
            // An open storage device on the inventory's device is what makes the sheet report
            // IsOpenStorageDevice.
            var device = new Device { Id = "D1", Name = "Dev", StorageDevices = new List<StorageDevice> { new StorageDevice { DeviceType = DeviceType.OpenStorageDevice } } };
            var location = new StockLocation
            {
                Id = "L1", Name = "Loc", StorageModule = new StorageModule { Name = "Mod" },
                StorageDevice = new StorageDevice { Name = "SD", Device = new Device { Name = "Dev", Stock = new Eldatix.TorvaNia.Stock.Stock { Name = "Main" } } }
            };
            var item = new Item { Id = "I1", Name = "Drill", VendorItem = new VendorItem(), ManufacturerItem = new ManufacturerItem(), Units = new QuantityUnits() };
            var assignments = new[]
            {
                new ItemLocationAssignment { Id = "A1", ItemId = "I1", LocationId = "L1", Quantity = 4 },
                new ItemLocationAssignment { Id = "A2", ItemId = "I1", LocationId = "L1", Quantity = 9 }
            };
            var open = new Inventory { Id = "N1", UserName = "u", Device = device, ItemLocationAssignmentId = "A1" };
            var counted = new Inventory { Id = "N2", UserName = "u", Device = device, ItemLocationAssignmentId = "A2", InventoryItemAssignment = new InventoryItemAssignment { RealQuantity = 3 } };
            var inventories = new InMemoryInventoryRepository();
            inventories.Items.AddRange(new[] { open, counted });
            var service = new InventoryTransformationService(new InMemoryItemRepository(item), new InMemoryStockLocationRepository(location),
                new InMemoryItemTranslationRepository(), inventories, new InMemoryItemCustomFieldValueRepository(), new InMemoryServiceCalibrationRepository());

            // K becomes the id of the single sheet built from both inventories.
            var sheet = Assert.Single(service.Transform(inventories.Get(), assignments.AsQueryable(), new SerializedItemInstance[0].AsQueryable(), "K", false).ToArray());

            // The counted line (real quantity recorded) is left out; the open one expects the location's quantity.
            var line = Assert.Single(sheet.InventoryItems);
            // The location text joins the storage device, module and location names with hyphens;
            // device and stock names are left out.
            Assert.Equal(("K", true, "N1", 4, "SD-Mod-Loc"), (sheet.Id, sheet.IsOpenStorageDevice, line.Id, line.ExpectedQuantity, line.StockLocation));
            // The transform writes the expected quantity back onto the stored inventory, not only
            // onto the sheet line.
            Assert.Equal(4, open.ExpectedQuantity);
        }

        [Fact]
        public void CustomFieldValuesOfTheAdministrationAreReadWhateverTheirType()
        {
            var item = new Dictionary<string, object>
            {
                ["CustomFieldValues"] = new List<object>
                {
                    new Dictionary<string, object> { ["Value"] = 12L },
                    new Dictionary<string, object> { ["Value"] = 2.5m },
                    new Dictionary<string, object> { ["Value"] = new System.DateTime(2026, 12, 7, 8, 0, 0, System.DateTimeKind.Utc) }
                }
            };

            // Long, decimal and DateTime values all come back as text; the UTC date uses the
            // round-trip form with seven fractional digits and Z.
            Assert.Equal(new[] { "12", "2.5", "2026-12-07T08:00:00.0000000Z" }, item.AsCustomFieldValues("CustomFieldValues").Select(x => x.Value));
        }
    }
}
