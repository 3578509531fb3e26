using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.Catalog.Client;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.MasterData.Client.Proxies;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Services;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services;
using Eldatix.TorvaNia.Stock.Services.Administration;
using Eldatix.TorvaNia.Stock.Services.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Stock.Services.Validation.ImportExport;
using Newtonsoft.Json;
using TorvaNia.Services.Tests;
using Xunit;

using static Stock.Tests.ImportExportRows;

namespace Stock.Tests
{
    /// <summary>
    /// Export and import of items and the entities hanging on them through the program's import/export services,
    /// each with a file written and read in the test, and the validation the import runs on their rows.
    /// </summary>
    public class ImportExportItemTests
    {
        private static readonly Item Drill = new Item { Id = "I1", InternalId = 11, ExternalId = "DRILL" };
        private static readonly Item Bit = new Item { Id = "I2", InternalId = 12, ExternalId = "BIT" };
        private static readonly Item Kit = new Item { Id = "I3", InternalId = 13, ExternalId = "KIT", IsAssembly = true };




        // The services the import's configuration resolves for the context it validates and imports a file's rows in.
        private static IContainer Services(params (object Instance, Type As)[] services)
        {
            var builder = new ContainerBuilder();
            // EF6 opens its connection lazily, so creating the context with this string connects
            // nowhere.
            builder.RegisterInstance(new DbContext("Data Source=none")).As<DbContext>();
            foreach (var (instance, type) in services)
            {
                // Each instance resolves only as the type given with it. With Autofac, a type
                // registered twice resolves to the later registration.
                builder.RegisterInstance(instance).As(type);
            }

            return builder.Build();
        }

        /// <summary>
        /// Only the item repository, master data and copier are given; the other dependencies are
        /// null.
        /// </summary>
        private static AdministrationItemService ItemService(params Item[] items) => new AdministrationItemService(
            new InMemoryAdministrationItemRepository(items), null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, new MasterDataFromMemory(), null, new ObjectCopier());

        [Fact]
        public void AssemblyRelationsExportWithItemCodesAndImportFromThem()
        {
            var items = new InMemoryItemRepository(Drill, Bit, Kit);
            var relations = new InMemoryAssemblyItemRelationRepository(
                new AssemblyItemRelation { Id = "R1", AssemblyId = "I3", AssemblyItemId = "I1", Quantity = 1, Position = "1" });
            var service = new ImportExportAssemblyItemRelationService(new AssemblyItemRelationService(relations, new ObjectCopier()),
                new ItemIdStore(items), new ObjectCopier(), new NoUnitOfWork());

            // The exported row names the assembly and its part by item code, not by id.
            var row = ThroughFile(service.Get()).Single();
            Assert.Equal(("KIT", "DRILL"), (row.AssemblyExternalId, row.AssemblyItemExternalId));

            // Ids are cleared so the relation can only be found again through the item codes.
            row.Id = null;
            row.AssemblyId = row.AssemblyItemId = null;
            row.AssemblyItemExternalId = "BIT";
            row.Position = "2";
            // SetupInstance must turn KIT and BIT back into I3 and I2. A configuration without
            // services is enough for the setup.
            var imported = service.SetupInstance(Imported(row, new ImportExportAssemblyItemRelationEntityConfiguration(null),
                "AssemblyExternalId", "AssemblyItemExternalId", "Quantity", "Position"));

            // The import validates and adds the rows through the context its configuration opens.
            var services = Services((new AssemblyItemRelationValidationService(relations, items, StockEventSource.AdministrationLog), typeof(IAssemblyItemRelationValidationService)),
                (service, typeof(IImportExportAssemblyItemRelationService)));
            // Built with ids directly: I1 is the drill, which is not an assembly.
            var refused = new ImportExportAssemblyItemRelation { AssemblyId = "I1", AssemblyItemId = "I2", Quantity = 1, Position = "3" };
            using (var context = new ImportExportAssemblyItemRelationEntityConfiguration(services).CreateLifeTimeScopeContext())
            using (new Principal(1))
            {
                var results = context.ValidationService.ValidateBeforeAddMany(new[] { imported, refused });
                // A null key means no message for that row; only the refused row gets one.
                Assert.Equal(((string)null, "ItemIsNotAssembly"), (Key(results[imported]), Key(results[refused])));
                context.Service.AddMany(new[] { imported });
            }

            // R1 is left as it was; the only other relation is the imported one.
            var added = relations.Items.Single(x => x.Id != "R1");
            // The exact type is required, so the stored object must be a plain relation and not
            // the import row passed to AddMany.
            Assert.IsType<AssemblyItemRelation>(added);
            Assert.Equal(("I3", "I2", 1, "2"), (added.AssemblyId, added.AssemblyItemId, added.Quantity, added.Position));
        }

        [Fact]
        public void TranslationsExportOneColumnPerCultureAndImportChangesAndClears()
        {
            var entries = new InMemoryTranslationEntryRepository();
            var german = entries.Add("de-DE", "Bohrer");
            var english = entries.Add("en-US", "Drill");
            var translations = new InMemoryItemTranslationRepository(
                new ItemTranslation { Id = "T1", ItemId = "I1", ItemInternalId = 11, TranslationEntryInternalId = german.InternalId, TranslationEntry = german },
                new ItemTranslation { Id = "T2", ItemId = "I1", ItemInternalId = 11, TranslationEntryInternalId = english.InternalId, TranslationEntry = english });
            var items = new InMemoryItemRepository(Drill, Bit);
            var service = new ImportExportTranslationService(ItemService(Drill, Bit), new ItemIdStore(items),
                new AdministrationItemTranslationService(translations, entries, items, new ObjectCopier(), null), new NoUnitOfWork());

            var rows = ThroughFile(service.Get());
            // Each culture has its own column, and a row's Id holds the item code.
            var drill = rows.Single(x => x.Id == "DRILL");
            Assert.Equal(("Bohrer", "Drill"), (drill.deDE, drill.enUS));
            // An item without translations still gets a row, with empty culture cells.
            Assert.Null(rows.Single(x => x.Id == "BIT").deDE);

            // An emptied cell removes that culture; a new text is stored as a translation entry of its culture.
            drill.enUS = null;
            drill.frFR = "Perceuse";
            // SAW is not an item code in the repository.
            var unknown = new ImportExportTranslation { Id = "SAW", deDE = "Säge" };
            // 401 characters is refused, so the allowed length lies below that.
            var tooLong = new ImportExportTranslation { Id = "BIT", deDE = new string('a', 401) };
            var configuration = new ImportExportTranslationConfiguration(Services(
                (new ImportExportTranslationValidationService(items), typeof(IImportExportTranslationValidationService)), (service, typeof(IImportExportTranslationService))));
            using (var context = configuration.CreateLifeTimeScopeContext())
            using (new Principal(1))
            {
                var results = context.ValidationService.ValidateBeforeUpdateMany(new[] { drill, unknown, tooLong });
                Assert.Equal(((string)null, "ItemForTranslationNotFound", "ItemTranslationTooLong"),
                    (Key(results[drill]), Key(results[unknown]), Key(results[tooLong])));
                // Only the drill row is set up and updated; the other two rows are only validated.
                context.Service.UpdateMany(new[] { context.Service.SetupManyInstances(new[] { Imported(drill, configuration) }).Single().Value });
            }

            // T2 held the English text, which the emptied cell removed.
            Assert.DoesNotContain(translations.Items, x => x.Id == "T2");
            // T1 (German) stays, and the only other translation is the French one.
            var french = translations.Items.Single(x => x.Id != "T1");
            // The item's id and internal id both come from the code DRILL.
            Assert.Equal(("I1", 11), (french.ItemId, french.ItemInternalId));
            Assert.Equal(("fr-FR", "Perceuse"), (entries.Find(french.TranslationEntryInternalId).CultureCode, entries.Find(french.TranslationEntryInternalId).Translation));
        }

        // The import's document checks, in front of the program's own document validation.
        private static ImportExportDocumentValidationService DocumentValidation(IDocumentRepository documents, IItemRepository items) =>
            new ImportExportDocumentValidationService(documents, new DocumentValidationService(documents, items, new InMemoryDocumentStreamRepository(), null,
                new CatalogClientFactory(), StockEventSource.AdministrationLog), StockEventSource.AdministrationLog);

        [Fact]
        public void ExternalDocumentsExportTheirPathAsRemotePathAndImportByItemCode()
        {
            var items = new InMemoryItemRepository(Drill, Bit);
            // D9 refers to master data, not to an item, so the single row exported is D1.
            var documents = new InMemoryDocumentRepository(
                new Document { Id = "D1", ItemId = "I1", Name = "Manual", Path = "http://manuals/drill.pdf", ReferenceType = ReferenceType.Item, DocumentType = DocumentType.PdfLink },
                new Document { Id = "D9", ItemId = "I1", Name = "Other", Path = "other", ReferenceType = ReferenceType.MasterData });
            var service = new ImportExportExternalDocumentService(new DocumentService(documents, null, new ObjectCopier()), new ItemIdStore(items), new NoUnitOfWork());

            var row = ThroughFile(service.Get()).Single();
            // The document's path is exported in the RemotePath column.
            Assert.Equal(("D1", "DRILL", "http://manuals/drill.pdf"), (row.Id, row.ItemExternalId, row.RemotePath));

            row.Id = null;
            row.ItemId = null;
            row.ItemExternalId = "BIT";
            // With Path cleared, the stored path can only come from RemotePath.
            row.Path = null;
            row.RemotePath = "http://manuals/bit.pdf";
            var imported = service.SetupInstance(Imported(row, new ImportExportExternalDocumentConfiguration(null), "ItemExternalId", "Name", "RemotePath"));
            // An external document carrying content is refused.
            var refused = new ImportExportDocument { ItemId = "I2", ReferenceType = ReferenceType.External, Data = new byte[1] };
            var services = Services((DocumentValidation(documents, items), typeof(IImportExportDocumentValidationService)), (service, typeof(IImportExportExternalDocumentService)));
            using (var context = new ImportExportExternalDocumentConfiguration(services).CreateLifeTimeScopeContext())
            using (new Principal(1))
            {
                var results = context.ValidationService.ValidateBeforeAddMany(new[] { imported, refused });
                Assert.Equal(((string)null, "ExternalDocumentCannotBeImportedWithStream"), (Key(results[imported]), Key(results[refused])));
                context.Service.AddMany(new[] { imported });
            }

            var added = documents.Items.Single(x => x.ItemId == "I2");
            // The item's internal id (12) comes from the code BIT, and the stored reference type
            // is Item.
            Assert.Equal((12, "http://manuals/bit.pdf", DocumentType.PdfLink, ReferenceType.Item), (added.ItemInternalId, added.Path, added.DocumentType, added.ReferenceType));
            // The add gives the document an id, since the row's id was cleared.
            Assert.NotNull(added.Id);
        }

        [Fact]
        public void InternalDocumentsExportTheirContentAndImportItAsAStoredStream()
        {
            var items = new InMemoryItemRepository(Drill, Bit);
            var documents = new InMemoryDocumentRepository(
                new Document { Id = "D1", ItemId = "I1", Name = "drawing.pdf", Path = "drawing.pdf", ReferenceType = ReferenceType.Item, DocumentType = DocumentType.Other });
            var streams = new InMemoryDocumentStreamRepository();
            // Stored content is keyed by document id, which is how the export finds D1's bytes.
            streams.Streams["D1"] = new byte[] { 1, 2, 3 };
            var documentService = new DocumentService(documents, null, new ObjectCopier());
            var service = new ImportExportInternalDocumentService(documentService,
                new DocumentStreamService(streams, documents, null,
                new ItemImageService(new InMemoryItemImageRepository(), new ObjectCopier()), new CatalogClientFactory()), new ItemIdStore(items), new NoUnitOfWork());

            var row = ThroughFile(service.Get()).Single();
            Assert.Equal("DRILL", row.ItemExternalId);
            // The content travels inside the row as Data.
            Assert.Equal(new byte[] { 1, 2, 3 }, row.Data);

            row.Id = null;
            row.ItemId = null;
            row.ItemExternalId = "BIT";
            row.Path = null;
            row.ReferenceType = ReferenceType.Internal;
            var imported = service.SetupInstance(Imported(row, new ImportExportInternalDocumentConfiguration(null), "ItemExternalId", "Name", "Data", "DocumentType"));
            // An internal document without content is refused.
            var refused = new ImportExportDocument { ItemId = "I2", ReferenceType = ReferenceType.Internal, Name = "a.pdf" };
            var services = Services((DocumentValidation(documents, items), typeof(IImportExportDocumentValidationService)), (service, typeof(IImportExportInternalDocumentService)));
            using (var context = new ImportExportInternalDocumentConfiguration(services).CreateLifeTimeScopeContext())
            using (new Principal(1))
            {
                var results = context.ValidationService.ValidateBeforeAddMany(new[] { imported, refused });
                Assert.Equal(((string)null, "InternalDocumentsMustBeImportedWithStream"), (Key(results[imported]), Key(results[refused])));
                context.Service.AddMany(new[] { imported });
            }

            var added = documents.Items.Single(x => x.ItemId == "I2");
            // Path was cleared on the row, so the stored path is built from the item id and the
            // name: I2 and "drawing.pdf" give "I2.drawing.pdf". The row's Internal reference type
            // is stored as Item.
            Assert.Equal((12, "I2.drawing.pdf", ReferenceType.Item), (added.ItemInternalId, added.Path, added.ReferenceType));
            // The content is stored under the id the add gave the new document, not under D1.
            Assert.Equal(new byte[] { 1, 2, 3 }, streams.Streams[added.Id]);
        }

        [Fact]
        public void NotificationsExportOneRowPerItemAndImportByItemCode()
        {
            var items = new InMemoryItemRepository(Drill, Bit);
            var notifications = new InMemoryItemNotificationRepository(new ItemNotification
            {
                Id = "N1", ItemId = "I1", RecipientsAddress = "crib@example.com", Pick = new ItemNotificationSetting { IsEmail = true },
            });
            var notificationService = new AdministrationItemNotificationService(notifications, items, null, null, new ObjectCopier(), null, null, new MasterDataFromMemory());
            var service = new ImportExportItemNotificationService(notificationService, ItemService(Drill, Bit), new ItemIdStore(items), new ObjectCopier());

            // One row per item: BIT gets a row although it has no stored notification.
            var rows = ThroughFile(service.Get());
            Assert.Equal(("crib@example.com", true), (rows.Single(x => x.Id == "DRILL").RecipientsAddress, rows.Single(x => x.Id == "DRILL").Pick.IsEmail));
            var bit = rows.Single(x => x.Id == "BIT");
            // An item without a notification exports with its settings off.
            Assert.False(bit.Pick.IsEmail);

            // The item is found through the code in the Id column alone.
            bit.ItemId = null;
            bit.RecipientsAddress = "stores@example.com";
            bit.Scrap = new ItemNotificationSetting { IsNotification = true };
            var validation = new ImportExportItemNotificationValidationService(ItemService(Drill, Bit), notifications, items, StockEventSource.AdministrationLog);
            // SAW is not an item code, so no row can be matched.
            Assert.Equal("ItemForNotificationNotFound", Key(validation.ValidateBeforeAdd(new ImportExportItemNotification { Id = "SAW" })));
            // Only a critical result blocks the row.
            Assert.False(validation.ValidateBeforeAdd(bit).IsCritical);

            // A nested setting is addressed by a dotted column name.
            service.Add(service.SetupInstance(Imported(bit, new ImportExportItemNotificationConfiguration(null), "Id", "RecipientsAddress", "Scrap.IsNotification")));

            var added = notifications.Items.Single(x => x.Id != "N1");
            Assert.Equal(("I2", "stores@example.com", true), (added.ItemId, added.RecipientsAddress, added.Scrap.IsNotification));
        }

        [Fact]
        public void OwnCategoriesExportOneRowPerLeafPathAndImportCreatesTheMissingLevels()
        {
            var tools = new ItemCategory { Id = "C1", InternalId = 1, Name = "Tools" };
            var drills = new ItemCategory { Id = "C2", InternalId = 2, Name = "Drills", ParentId = "C1", Parent = tools };
            // The children link lets the export walk from Tools down to its leaf.
            tools.Children = new[] { drills };
            var categories = new InMemoryCategoryRepository(tools, drills);
            var store = new ItemOwnCategoryStore(categories);
            var service = new ImportExportItemOwnCategoryService(new AdministrationItemCategoryService(categories, null, new ObjectCopier()), store, new NoUnitOfWork());

            var row = ThroughFile(service.Get()).Single();
            // One leaf path gives one row; levels below the leaf are empty.
            Assert.Equal(("Tools", "Drills", null), (row.CategoryTreeItem, row.CategoryTreeItem2, row.CategoryTreeItem3));

            // A new third level under the existing Tools/Drills path.
            row.CategoryTreeItem3 = "Cordless";
            // The second level is empty, so the third has no parent to hang on.
            var gap = new ImportExportItemOwnCategory { CategoryTreeItem = "Tools", CategoryTreeItem3 = "Cordless" };
            var configuration = new ImportExportItemOwnCategoryConfiguration(Services(
                (new ImportExportItemOwnCategoryValidationService(categories, new InMemoryItemRepository(), store, StockEventSource.AdministrationLog), typeof(IImportExportItemOwnCategoryValidationService)),
                (service, typeof(IImportExportItemOwnCategoryService))));
            using (var context = configuration.CreateLifeTimeScopeContext())
            using (new Principal(1))
            {
                var results = context.ValidationService.ValidateBeforeAddMany(new[] { row, gap });
                Assert.Equal(((string)null, "CategoryNotFound"), (Key(results[row]), Key(results[gap])));
                context.Service.AddMany(new[] { context.Service.SetupManyInstances(new[] { Imported(row, configuration, "CategoryTreeItem", "CategoryTreeItem2", "CategoryTreeItem3") }).Single().Value });
            }

            var added = categories.Items.Single(x => x.Name == "Cordless");
            // The new level hangs on Drills, by both its id and its internal id.
            Assert.Equal(("C2", 2), (added.ParentId, added.ParentInternalId));
            // Tools and Drills are reused, so only one category is added.
            Assert.Equal(3, categories.Items.Count);
        }

        [Fact]
        public void SerializedInstancesExportTheirLocationByNamesAndImportFromThem()
        {
            var crib = new Device { Id = "D1", Name = "Crib", DeviceInformation = new DeviceInformation() };
            var locker = new StorageDevice { Id = "S1", Name = "Locker", DeviceId = "D1", Device = crib, Status = StorageDeviceStatus.Active };
            var drawer = new StorageModule { Id = "M1", Name = "Drawer", StorageDevice = locker };
            StockLocation Location(string id, string name) => new StockLocation { Id = id, Name = name, StorageDevice = locker, StorageDeviceId = "S1", StorageModule = drawer };
            var locations = new InMemoryStockLocationRepository(Location("L1", "A1"), Location("L2", "A2"));
            // Only a serialized item can hold serialized instances.
            var drill = new Item { Id = "I1", InternalId = 11, ExternalId = "DRILL", IsSerialized = true };
            var items = new InMemoryItemRepository(drill);
            var instances = new InMemorySerializedItemInstanceRepository(new SerializedItemInstance
            {
                Id = "S1", ItemId = "I1", SerialNumber = "SN1", StockLocationId = "L1", InstanceStatus = SerializedInstanceStatus.Available,
                CustomFieldValues = new List<SerializedItemInstanceCustomFieldValue>(),
            });
            var customFields = new InMemoryCustomFieldRepository();
            var copier = new ObjectCopier();
            var service = new ImportExportSerializedItemInstanceService(new CustomFieldService(customFields, null, null, null, null, copier), null, null,
                new SerializedItemInstanceService(instances, null, null, null, new InMemorySerializedItemInstanceCustomFieldValueRepository(), copier),
                new GeneralSettings(), new ItemIdStore(items), new StockLocationIdStore(locations), copier);

            var row = ThroughFile(service.Get()).Single();
            // Each level of the location is exported by name, from device down to stock location.
            Assert.Equal(("DRILL", "Crib", "Locker", "Drawer", "A1"), (row.ItemExternalId, row.DeviceName, row.StorageDeviceName, row.StorageModuleName, row.StockLocationName));

            var builder = new ContainerBuilder();
            builder.RegisterInstance(customFields).As<ICustomFieldRepository>();
            // Setting the instance up needs only the custom field repository from the container.
            var configuration = new ImportExportSerializedItemInstanceConfiguration(builder.Build());
            ImportExportSerializedItemInstance Import(string serialNumber, string locationName, SerializedInstanceStatus status = SerializedInstanceStatus.Available)
            {
                // A JSON round trip gives each import its own copy of the exported row, so
                // changing one copy leaves the others and the exported row untouched.
                var copy = JsonConvert.DeserializeObject<ImportExportSerializedItemInstance>(JsonConvert.SerializeObject(row));
                copy.Id = copy.ItemId = null;
                copy.SerialNumber = serialNumber;
                copy.InstanceStatus = status;
                copy.StockLocationName = locationName;
                // Without a location, the device, storage device and module names are cleared too,
                // so the instance is imported as standing outside every location.
                if (locationName == null)
                {
                    copy.DeviceName = copy.StorageDeviceName = copy.StorageModuleName = null;
                }

                return service.SetupInstance(Imported(copy, configuration,
                    "ItemExternalId", "SerialNumber", "InstanceStatus", "DeviceName", "StorageDeviceName", "StorageModuleName", "StockLocationName"));
            }

            var unassigned = Import("SN2", "A2");
            var inService = Import("SN3", "A1", SerializedInstanceStatus.InService);
            var outside = Import("SN4", null);
            // Location names resolve to ids: A2 gives L2, A1 gives L1, and no name gives no
            // location. The item code DRILL gives I1.
            Assert.Equal(("I1", "L2", "L1", null), (unassigned.ItemId, unassigned.StockLocationId, inService.StockLocationId, outside.StockLocationId));

            // Drill is assigned to device D1 and to location L1 only. That is why A2 is refused
            // and A1 is accepted.
            var validation = new ImportExportSerializedItemInstanceValidationService(new InMemoryItemDeviceAssignmentRepository(new ItemDeviceAssignment { Id = "A1", ItemId = "I1", DeviceId = "D1" }),
                new InMemoryStorageDeviceRepository(locker), new InMemoryStorageModuleRepository(drawer),
                new InMemoryItemLocationAssignmentRepository(new ItemLocationAssignment { Id = "A1", ItemId = "I1", LocationId = "L1" }),
                instances, items, locations, customFields, new InMemoryCustomFieldListItemRepository(), StockEventSource.AdministrationLog);
            using (new Principal(1))
            {
                // L2 is a location the item has no assignment to.
                Assert.Equal("ItemLocationAssignmentDoesNotExist", Key(validation.ValidateBeforeAdd(unassigned)));
                Assert.Equal("CannotAddInstanceInServiceState", Key(validation.ValidateBeforeAdd(inService)));
                // Only a critical result blocks a row; an instance outside any location passes.
                Assert.False(validation.ValidateBeforeAdd(outside).IsCritical);
            }

            // The add goes straight to the service, without the validation context.
            service.Add(outside);
            var added = instances.Items.Single(x => x.SerialNumber == "SN4");
            Assert.Equal(("I1", null), (added.ItemId, added.StockLocationId));
        }

        private sealed class InMemoryStorageModuleRepository : ServicesInMemoryRepository<StorageModule>, IStorageModuleRepository
        {
            public InMemoryStorageModuleRepository(params StorageModule[] items) : base(items) { }
        }

        private sealed class InMemorySerializedItemInstanceCustomFieldValueRepository : ServicesInMemoryRepository<SerializedItemInstanceCustomFieldValue>, ISerializedItemInstanceCustomFieldValueRepository { }

        [Fact]
        public void ItemsExportVendorManufacturerCategoryAndDescriptionByNameAndImportFromThem()
        {
            var drill = new Item
            {
                Id = "I1", InternalId = 11, ExternalId = "DRILL", Name = "Drill", CategoryId = "C2", CategoryInternalId = 2, Type = ItemType.Consumable, Status = ItemStatus.Released,
                VendorItem = new VendorItem { VendorId = "V1", PurchasePackageQuantity = 1, OrderCode = "W-1", PricePerPiece = 10 }, ManufacturerItem = new ManufacturerItem { ManufacturerId = "MF1" },
            };
            var import = new ItemImport(drill);
            var described = import.Entries.Add("Default", "Cordless drill");
            import.Translations.Add(new ItemTranslation { Id = "T1", ItemId = "I1", ItemInternalId = 11, TranslationEntryInternalId = described.InternalId, TranslationEntry = described });

            var row = ThroughFile(import.Service.Get()).Single();
            // Vendor and manufacturer names come from the master data (V1 is Wuerth, MF1 Bosch).
            // The category path Tools/Drills comes from C2 and its parent C1. The description is
            // the Default culture translation.
            Assert.Equal(("Wuerth", "Bosch", "Tools", "Drills", "Cordless drill"), (row.VendorName, row.ManufacturerName, row.CategoryTreeItem, row.CategoryTreeItem2, row.Description));

            // The row comes back as a new item, named by codes and names only.
            row.Id = null;
            // A zero internal id and a null id make the row a new item.
            row.InternalId = 0;
            row.ExternalId = "HAMMER";
            row.Name = "Hammer drill";
            row.Description = "Hammer drill, 18 V";
            // Hoffmann is V2 in the master data answered from memory; the stored item checks for
            // V2.
            row.VendorName = "Hoffmann";
            // Dropping the manufacturer object still yields MF1 at the end, so the manufacturer
            // comes from the Bosch name column.
            row.ManufacturerItem = null;
            // With only the first level left, the category resolves to Tools (C1).
            row.CategoryTreeItem2 = null;
            // The alternative is named by code and must resolve to I1.
            row.AlternativeItemExternalId = "DRILL";
            var imported = import.Setup(row);

            // V9 is not among the vendors the master data returns.
            var unknownVendor = new ImportExportItem { ExternalId = "SAW", Name = "Saw", VendorItem = new VendorItem { VendorId = "V9" } };
            // Unlike the own-category import, the item import refuses an unknown level instead of
            // creating it.
            var unknownCategory = new ImportExportItem { ExternalId = "FILE", Name = "File", VendorItem = new VendorItem { VendorId = "V1" }, CategoryTreeItem = "Tools", CategoryTreeItem2 = "Files" };
            using (var context = import.Configuration.CreateLifeTimeScopeContext())
            using (new Principal(1))
            {
                var results = context.ValidationService.ValidateBeforeAddMany(new[] { imported, unknownVendor, unknownCategory });
                Assert.Equal(((string)null, "NonExistentVendor", "CategoryNotFound"), (Key(results[imported]), Key(results[unknownVendor]), Key(results[unknownCategory])));
                context.Service.AddMany(new[] { imported });
            }

            var added = import.Items.Items.Single(x => x.ExternalId == "HAMMER");
            Assert.Equal(("V2", "MF1", "C1", "I1"), (added.VendorItem.VendorId, added.ManufacturerItem.ManufacturerId, added.CategoryId, added.AlternativeItemId));
            // Items added through the import are marked with the import as their source.
            Assert.Equal(ItemSource.Import, added.Source);
            var description = import.Translations.Items.Single(x => x.ItemId == added.Id);
            // The description is stored as a translation entry of the "Default" culture.
            Assert.Equal(("Default", "Hammer drill, 18 V"), (import.Entries.Find(description.TranslationEntryInternalId).CultureCode, import.Entries.Find(description.TranslationEntryInternalId).Translation));
        }

        [Fact]
        public void ItemsImportedTogetherAreLinkedToAnAlternativeFromTheSameFile()
        {
            var import = new ItemImport();
            ImportExportItem Row(string code, string alternative) => import.Setup(new ImportExportItem
            {
                ExternalId = code, Name = code, Type = ItemType.Consumable, Status = ItemStatus.Released, VendorName = "Wuerth", AlternativeItemExternalId = alternative,
                VendorItem = new VendorItem { PurchasePackageQuantity = 1, OrderCode = code, PricePerPiece = 1 },
            });
            // BIT names an alternative that exists only further down the same batch.
            var bit = Row("BIT", "BIT-2");
            var second = Row("BIT-2", null);

            using (new Principal(1))
            {
                // Validation accepts an alternative found only among the rows validated with it.
                Assert.All(import.Validation.ValidateBeforeAddMany(new[] { bit, second }).Values, x => Assert.False(x.IsCritical));
            }

            import.Service.AddMany(new[] { bit, second });

            var stored = import.Items.Items.ToDictionary(x => x.ExternalId);
            // The link is set even though BIT is added before BIT-2. BIT-2 names no alternative
            // and keeps none.
            Assert.Equal((stored["BIT-2"].Id, null), (stored["BIT"].AlternativeItemId, stored["BIT-2"].AlternativeItemId));
        }

        [Fact]
        public void ItemsUpdatedByIdLinkANewDescriptionToTheStoredItem()
        {
            var import = new ItemImport(new Item { Id = "I1", InternalId = 11, ExternalId = "DRILL", Name = "Drill", Type = ItemType.Consumable, Status = ItemStatus.Released });

            // Only Id, Name and Description are taken from the row; the id picks the stored item
            // to update.
            var updated = import.Service.SetupInstance(Imported(new ImportExportItem { Id = "I1", Name = "Drill", Description = "Cordless drill" }, import.Configuration,
                "Id", "Name", "Description"));
            import.Service.UpdateMany(new[] { updated });

            var description = import.Translations.Items.Single();
            // The new description is linked to the stored item by both its id and its internal id
            // (11).
            Assert.Equal(("I1", 11, "Cordless drill"), (description.ItemId, description.ItemInternalId, import.Entries.Find(description.TranslationEntryInternalId).Translation));
        }

        // The item import as the program joins it, on in-memory repositories and the master data answered from memory.
        private sealed class ItemImport
        {
            public readonly InMemoryAdministrationItemRepository Items;
            public readonly InMemoryTranslationEntryRepository Entries = new InMemoryTranslationEntryRepository();
            public readonly InMemoryItemTranslationRepository Translations = new InMemoryItemTranslationRepository();
            public readonly ImportExportItemService Service;
            public readonly ImportExportItemValidationService Validation;
            public readonly ImportExportItemConfiguration Configuration;

            public ItemImport(params Item[] items)
            {
                Items = new InMemoryAdministrationItemRepository(items);
                var categories = new InMemoryItemCategoryRepository(
                    new ItemCategory { Id = "C1", InternalId = 1, Name = "Tools" }, new ItemCategory { Id = "C2", InternalId = 2, Name = "Drills", ParentId = "C1" });
                var customFields = new InMemoryCustomFieldRepository();
                var customFieldValues = new InMemoryItemCustomFieldValueRepository();
                var masterData = new MasterDataFromMemory();
                // The cost allocation setting is read as "false".
                var settings = new SettingValueService(new InMemorySettingValueRepository(new SettingValue { Id = "UseCostAllocation", Value = "false" }));
                var copier = new ObjectCopier();
                var log = StockEventSource.AdministrationLog;
                var translationService = new AdministrationItemTranslationService(Translations, Entries, Items, copier, null);
                var itemService = new AdministrationItemService(Items, null, null, customFields, customFieldValues, null, null, null, null, translationService,
                    new AdministrationItemNotificationService(new InMemoryItemNotificationRepository(), Items, null, null, copier, null, null, masterData),
                    null, null, null, null, null, settings, null, null, masterData, null, copier);
                // Only the dependencies the item import takes are given; the others are null.
                Service = new ImportExportItemService(itemService, translationService, new CustomFieldService(customFields, null, customFieldValues, null, null, copier),
                    new GeneralSettings(), new MasterDataIdsStore(masterData), new ItemOwnCategoryStore(categories), categories, customFieldValues, new NoUnitOfWork());
                Validation = new ImportExportItemValidationService(Items, new InMemoryItemDeviceAssignmentRepository(), new InMemoryItemLocationAssignmentRepository(),
                    new InMemoryAssemblyItemRelationRepository(), null, null, settings, new NoPurchaseClient(), masterData, new MasterDataIdsStore(masterData),
                    new ItemNotificationValidationService(new InMemoryItemNotificationRepository(), Items, log), new GeneralSettings(), null, categories, customFields,
                    new InMemoryCustomFieldListItemRepository(), log);
                // The validation is registered as the general item validation the configuration
                // resolves.
                Configuration = new ImportExportItemConfiguration(Services((customFields, typeof(ICustomFieldRepository)),
                    (Validation, typeof(IItemValidationService)), (Service, typeof(IImportExportItemService))));
            }

            /// <summary>
            /// The columns taken from a row when it is set up as an item.
            /// </summary>
            public ImportExportItem Setup(ImportExportItem row) => Service.SetupInstance(Imported(row, Configuration,
                "ExternalId", "Name", "Description", "VendorName", "ManufacturerName", "CategoryTreeItem", "CategoryTreeItem2", "AlternativeItemExternalId"));
        }

        private sealed class InMemoryItemCustomFieldValueRepository : ServicesInMemoryRepository<ItemCustomFieldValue>, IItemCustomFieldValueRepository { }

        // The master data service answers vendors, manufacturers and currencies from memory.
        private sealed class MasterDataFromMemory : IMasterDataClientFactory, IMasterDataClient
        {
            public IMasterDataClient Create() => this;
            /// <summary>
            /// The two vendors the tests export and import by name.
            /// </summary>
            public Task<IEnumerable<VendorProxy>> GetVendorsAsync() => Task.FromResult<IEnumerable<VendorProxy>>(new[]
            {
                new VendorProxy { Id = "V1", Name = "Wuerth" }, new VendorProxy { Id = "V2", Name = "Hoffmann" },
            });
            public Task<IEnumerable<ManufacturerProxy>> GetManufacturersAsync() =>
                Task.FromResult<IEnumerable<ManufacturerProxy>>(new[] { new ManufacturerProxy { Id = "MF1", Name = "Bosch" } });
            public Task<IEnumerable<CurrencyProxy>> GetCurrenciesAsync() => Task.FromResult<IEnumerable<CurrencyProxy>>(new CurrencyProxy[0]);
            public Task<IReadOnlyDictionary<string, CurrencyProxy>> GetVendorCurrenciesAsync() =>
                Task.FromResult<IReadOnlyDictionary<string, CurrencyProxy>>(new Dictionary<string, CurrencyProxy>());
            /// <summary>
            /// Every vendor's currency is EUR, whatever vendor is asked for.
            /// </summary>
            public Task<CurrencyProxy> GetVendorCurrencyAsync(string vendorId) => Task.FromResult(new CurrencyProxy { Id = "EUR", Name = "EUR" });
            /// <summary>
            /// Members the tests do not take throw, so an unexpected master data call fails the
            /// test.
            /// </summary>
            public Task<ManufacturerProxy> GetManufacturerAsync(string manufacturerId) => throw new NotSupportedException();
            public Task<ManufacturerProxy> GetManufacturerByBusinessIdAsync(string manufacturerId) => throw new NotSupportedException();
            public Task<CurrencyProxy> GetCurrencyByNameAsync(string name) => throw new NotSupportedException();
            public Task<IEnumerable<CurrencyProxy>> GetAllCurrenciesAsync() => throw new NotSupportedException();
            public Task<VendorProxy> GetVendorAsync(string vendorId, bool? isInternal) => throw new NotSupportedException();
            public Task<VendorProxy> GetVendorByBusinessIdAsync(string vendorId, bool? isInternal) => throw new NotSupportedException();
            public Task<IEnumerable<string>> GetVendorIntegrationDescription(SendOptions sendOptions, string vendorId) => throw new NotSupportedException();
            public Task<bool> GetVendorIsOverstockAllowedAsync(string vendorId) => throw new NotSupportedException();
            public Task<ConsignmentInvoicesConfigurationProxy> GetConsignmentInvoicesConfigurationAsync(string vendorId) => throw new NotSupportedException();
            public Task<IEnumerable<VendorIntegrationProxy>> GetVendorsIntegrationAsync() => throw new NotSupportedException();
            public Task<AddressInformationProxy> GetVendorPrimaryAddressInformationAsync(string vendorId) => throw new NotSupportedException();
            public Task<string> GetVendorOrderIdPrefixAsync(string vendorId) => throw new NotSupportedException();
            public Task<ManufacturerProxy> CreateManufacturerAsync(ManufacturerProxy manufacturer) => throw new NotSupportedException();
            public Task<VendorProxy> CreateVendorAsync(VendorProxy vendor) => throw new NotSupportedException();
            public Task<string> AddVendorAddressAsync(AddressInformationProxy addressInformation) => throw new NotSupportedException();
            public Task<string> AddVendorContactPersonAsync(ContactPersonProxy contactPerson) => throw new NotSupportedException();
            public Task<IEnumerable<OrderingVendorProxy>> GetAllOrderingVendorsAsync() => throw new NotSupportedException();
            public Task<IEnumerable<VendorMinMaxValueProxy>> GetVendorsMinMaxValuesAsync(IEnumerable<string> vendorIds) => throw new NotSupportedException();
            public Task<bool> IsTemplateAssignedAsync(string templateId) => throw new NotSupportedException();
            public Task<IReadOnlyDictionary<string, string>> GetVendorIds() => throw new NotSupportedException();
            public Task<IEnumerable<Manufacturer>> GetAllManufacturersAsync() => throw new NotSupportedException();
            public Task<IReadOnlyCollection<VendorLeadTimesProxy>> GetVendorLeadTimeInHoursAsync(string vendorId) => throw new NotSupportedException();
            public Task<ReportingVendorProxy> GetReportingVendorAsync(string vendorId, bool? isInternal) => throw new NotSupportedException();
            public Task<IReadOnlyCollection<ReportingVendorProxy>> GetReportingVendorsAsync() => throw new NotSupportedException();
            public Task SendNewSuggestedOrderNotificationAsync(NotificationProxy notification) => throw new NotSupportedException();
            public Task SendOrderSentNotificationAsync(NotificationProxy notification) => throw new NotSupportedException();
            public Task SendOrderCancelledNotificationAsync(NotificationProxy notification) => throw new NotSupportedException();
            public Task SendLateOrderNotificationAsync(NotificationProxy notification) => throw new NotSupportedException();
            public Task SendScrappedServiceItemNotificationAsync(NotificationProxy notification) => throw new NotSupportedException();
            public Task SendNoOrderGeneratedNotificationAsync(NotificationProxy notification) => throw new NotSupportedException();
            public Task SendOrderSendFailedNotificationAsync(NotificationProxy notification) => throw new NotSupportedException();
            public Task CreateDefaultManufacturersAsync(IEnumerable<string> manufacturers) => throw new NotSupportedException();
            public Task UpdateVendorLastPeriodCreatedAsync(string vendorId) => throw new NotSupportedException();
        }

        private sealed class InMemorySettingValueRepository : ServicesInMemoryRepository<SettingValue>, ISettingValueRepository
        {
            public InMemorySettingValueRepository(params SettingValue[] items) : base(items) { }
        }

        // The purchase service is asked only before deletes, which these tests don't validate.
        private sealed class NoPurchaseClient : IPurchaseClientFactory
        {
            public IPurchaseClient Create() => null;
        }

        private sealed class GeneralSettings : IGeneralSettingsService
        {
            /// <summary>
            /// Durable items are allowed in every test.
            /// </summary>
            public GeneralSettingGroup GetGeneralSettingGroup() => new GeneralSettingGroup { CustomerSettings = new CustomerSettingsGroup { AllowDurableItems = true } };
            /// <summary>
            /// Always answers UTC.
            /// </summary>
            public TimeZoneInfoView CurrentTimeZone() => new TimeZoneInfoView { Id = TimeZoneInfo.Utc.Id };
            public DayOfWeek FirstDayOfWeek() => DayOfWeek.Monday;
            public void UpdateGeneralSettingsGroup(GeneralSettingGroup group) => throw new NotSupportedException();
        }

        private sealed class InMemoryAdministrationItemRepository : ServicesInMemoryRepository<Item>, IAdministrationItemRepository
        {
            public InMemoryAdministrationItemRepository(params Item[] items) : base(items) { }

            /// <summary>
            /// Undelete is not supported in these tests and throws.
            /// </summary>
            public Item Undelete(string id, string renewedTranslation) => throw new NotSupportedException();
        }

        private sealed class InMemoryItemImageRepository : ServicesInMemoryRepository<ItemImage>, IItemImageRepository { }

        private sealed class InMemoryAssemblyItemRelationRepository : ServicesInMemoryRepository<AssemblyItemRelation>, IAssemblyItemRelationRepository
        {
            public InMemoryAssemblyItemRelationRepository(params AssemblyItemRelation[] items) : base(items) { }
        }

        private sealed class InMemoryItemTranslationRepository : ServicesInMemoryRepository<ItemTranslation>, IItemTranslationRepository
        {
            public InMemoryItemTranslationRepository(params ItemTranslation[] items) : base(items) { }
        }

        private sealed class InMemoryDocumentRepository : ServicesInMemoryRepository<Document>, IDocumentRepository
        {
            public InMemoryDocumentRepository(params Document[] items) : base(items) { }
        }

        private sealed class InMemoryItemNotificationRepository : ServicesInMemoryRepository<ItemNotification>, IItemNotificationRepository
        {
            public InMemoryItemNotificationRepository(params ItemNotification[] items) : base(items) { }

            /// <summary>
            /// Null when the item has no notification.
            /// </summary>
            public ItemNotification GetByItemId(string itemId) => Items.FirstOrDefault(x => x.ItemId == itemId);
        }

        // Gives added categories their ids as the database does.
        private sealed class InMemoryCategoryRepository : ServicesInMemoryRepository<ItemCategory>, IItemCategoryRepository
        {
            public InMemoryCategoryRepository(params ItemCategory[] items) : base(items) { }

            public new void Add(ItemCategory item)
            {
                // An id given by the caller is kept; only a category without one gets a generated
                // id.
                item.Id = item.Id ?? GetId();
                // Items.Count is read before base.Add, so the new category is numbered one past
                // those already stored. With Tools (1) and Drills (2) stored, the imported
                // "Cordless" gets 3, as the category test expects.
                item.InternalId = Items.Count + 1;
                base.Add(item);
            }
        }

        private sealed class InMemoryTranslationEntryRepository : ITranslationEntryRepository
        {
            private readonly List<TranslationEntry> _entries = new List<TranslationEntry>();

            public IQueryable<TranslationEntry> Get() => _entries.AsQueryable();

            public TranslationEntry Get(string cultureCode, string translation) =>
                _entries.FirstOrDefault(x => x.CultureCode == cultureCode && x.Translation == translation);

            public TranslationEntry Add(string cultureCode, string translation)
            {
                // Numbering is the count before the add plus one: the first entry gets 1 and the
                // second 2. Removing entries would let a later add reuse a number still in use.
                var entry = new TranslationEntry { InternalId = _entries.Count + 1, CultureCode = cultureCode, Translation = translation };
                _entries.Add(entry);
                return entry;
            }

            /// <summary>
            /// Compares the internal id's text form, so "2" finds the entry numbered 2; any other
            /// text finds nothing and returns null.
            /// </summary>
            public TranslationEntry Find(string id) => _entries.FirstOrDefault(x => x.InternalId.ToString() == id);

            /// <summary>
            /// Single throws when no entry has the number, so a translation pointing at a missing
            /// entry fails the test instead of yielding null.
            /// </summary>
            public TranslationEntry Find(int internalId) => _entries.Single(x => x.InternalId == internalId);
        }

        private sealed class InMemoryDocumentStreamRepository : IDocumentStreamRepository
        {
            public readonly Dictionary<string, byte[]> Streams = new Dictionary<string, byte[]>();

            public async Task AddAsync(string documentId, Stream data)
            {
                // Copying into bytes keeps the content after the caller disposes its stream.
                // CopyToAsync starts at the stream's current position, so only the bytes from
                // there on are stored.
                var copy = new MemoryStream();
                await data.CopyToAsync(copy);
                Streams[documentId] = copy.ToArray();
            }

            public Task<Stream> GetAsync(string documentId) =>
                Task.FromResult<Stream>(Streams.TryGetValue(documentId, out var data) ? new MemoryStream(data) : null);

            public bool Delete(string documentId) => Streams.Remove(documentId);
        }
    }
}
