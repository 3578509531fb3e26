using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.AccessControl.Client.Proxies;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services;
using Eldatix.TorvaNia.Stock.Services.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Services.ImportExport;
using Newtonsoft.Json;
using TorvaNia.Services.Tests;
using Xunit;
using CustomFieldEntity = Eldatix.TorvaNia.Domain.Model.Lookups.CustomFieldEntity;
using CustomFieldType = Eldatix.TorvaNia.Domain.Model.Lookups.CustomFieldType;
using StockEntity = Eldatix.TorvaNia.Stock.Stock;

using static Stock.Tests.ImportExportRows;

namespace Stock.Tests
{
    /// <summary>
    /// Export and import of devices, storage modules, stock locations, stocks and item assignments through the
    /// program's import/export services (a file written and read in the test), and their import validation.
    /// </summary>
    public class ImportExportStructureTests
    {
        /// <summary>
        /// One copier is shared by all services in a test, as each service and id store takes one.
        /// </summary>
        private readonly ObjectCopier _copier = new ObjectCopier();




        [Fact]
        public void DevicesExportStockNameAndSetAndImportThemBackPastTheImportChecks()
        {
            var main = new StockEntity { Id = "S1", Name = "Main" };
            var devices = new InMemoryDeviceRepository(
                new Device { Id = "D1", Name = "Crib 1", StockId = "S1", Stock = main, CostAllocationSetId = "CS1", OverrideStockCostAllocationSet = true, ContactPerson = "jdoe" },
                new Device { Id = "D2", Name = "Crib 2", StockId = "S1", Stock = main, ContactPerson = @"ACME\jdoe" });
            var stocks = new InMemoryStockRepository(main, new StockEntity { Id = "S2", Name = "Branch" });
            var sets = new InMemoryCostAllocationSetRepository(new CostAllocationSet { Id = "CS1", ExternalId = "SET-A" });
            var users = new AccessControlUsers(new UserProxy { Id = "U1", Name = "jdoe", CustomerShortName = "ACME" });
            var service = new ImportExportDeviceService(new DeviceService(devices, null, null, null, null, null, null, _copier),
                new StockService(stocks, _copier), new AccessControlUserIdStore(users), new CostAllocationSetIdStore(sets), _copier);
            var validation = new ImportExportDeviceValidationService(devices, stocks, new InMemoryStorageDeviceRepository(), null, sets, null, null, null,
                new GeneralSettings(), users, new NoPurchaseClient(), new Eldatix.TorvaNia.Settings.Services.ImportExport.AccessControlUserIdStore(users), StockEventSource.AdministrationLog);

            // The rows are sorted by id so that rows[0] is D1 and rows[1] is D2.
            var rows = ThroughFile(service.Get()).OrderBy(x => x.Id).ToArray();

            // An own set goes out by its external id, an inherited one as "Stock default"; a login with its
            // customer prefix goes out empty.
            Assert.Equal(("Main", "SET-A", "jdoe"), (rows[0].StockName, rows[0].CostAllocationSetExternalId, rows[0].ContactPerson));
            Assert.Equal(("Main", "Stock default", null), (rows[1].StockName, rows[1].CostAllocationSetExternalId, rows[1].ContactPerson));

            var row = rows[0];
            row.StockName = "Branch";
            // The import reads this marker trimmed and without regard to case: with it the device
            // takes the stock's set, and the final assert shows OverrideStockCostAllocationSet
            // going from true to false.
            row.CostAllocationSetExternalId = " stock DEFAULT ";
            // The names after the configuration are the columns the imported file holds. Columns
            // left out, such as ContactPerson here, are not read from the file.
            var imported = service.SetupInstance(Imported(row, new ImportExportDeviceConfiguration(null), "StockName", "CostAllocationSetExternalId"));

            // The validation calls in these tests run inside a principal scope. The Get,
            // SetupInstance, Add and Update calls run outside it.
            using (new Principal(1))
            {
                Assert.Null(Key(validation.ValidateBeforeUpdate("D1", imported)));

                // The round trip gives a separate copy of the row. The changes below then leave
                // `imported` untouched for the update at the end.
                var unknownSet = service.SetupInstance(Imported(ThroughFile(new[] { row }).Single(), new ImportExportDeviceConfiguration(null), "CostAllocationSetExternalId"));
                unknownSet.CostAllocationSetExternalId = "SET-X";
                Assert.Equal("CASetNotExist", Key(validation.ValidateBeforeUpdate("D1", unknownSet)));
                // The set is put back to a known one so that only the unknown administrator is
                // refused below.
                unknownSet.CostAllocationSetExternalId = "SET-A";
                unknownSet.DeviceAdministrator = "nobody";
                Assert.Equal("NonExistentDeviceAdministrator", Key(validation.ValidateBeforeUpdate("D1", unknownSet)));
            }

            service.Update(imported, "D1");

            var stored = devices.Get("D1");
            // "Branch" resolves to S2 by name. The stock-default marker clears the override flag.
            Assert.Equal(("S2", false), (stored.StockId, stored.OverrideStockCostAllocationSet));
        }

        [Fact]
        public void StocksExportCentralNameAndSetAndImportThemBackPastTheImportChecks()
        {
            var central = new StockEntity { Id = "S1", Name = "Central", Type = StockType.Central, CustomFieldValues = new List<StockCustomFieldValue>() };
            var satellite = new StockEntity
            {
                Id = "S2", Name = "Line 4", Type = StockType.Satellite, CentralId = "S1", CentralStock = central, CostAllocationSetId = "CS1",
                CustomFieldValues = new List<StockCustomFieldValue> { new StockCustomFieldValue { Id = "V1", CustomFieldId = "F1", StockId = "S2", Value = "North" } },
            };
            var stocks = new InMemoryStockRepository(central, satellite);
            var sets = new InMemoryCostAllocationSetRepository(new CostAllocationSet { Id = "CS1", ExternalId = "SET-A" }, new CostAllocationSet { Id = "CS2", ExternalId = "SET-B" });
            var fields = new InMemoryCustomFieldRepository(new CustomField { Id = "F1", Name = "Area", Entity = CustomFieldEntity.Stock, Type = CustomFieldType.Text, ListItems = new List<CustomFieldListItem>() });
            var service = new ImportExportStockService(new StockService(stocks, _copier),
                new CustomFieldService(fields, null, null, null, null, _copier), new GeneralSettings(), new CostAllocationSetIdStore(sets), _copier);
            var validation = new ImportExportStockValidationService(stocks, new NoPurchaseClient(), null, null, sets, fields,
                new InMemoryCustomFieldListItemRepository(), StockEventSource.AdministrationLog);

            var row = ThroughFile(service.Get()).Single(x => x.Id == "S2");
            Assert.Equal(("Central", "SET-A", "North"), (row.CentralStockName, row.CostAllocationSetExternalId, row.CustomFields["F1"]?.ToString()));

            // The row comes back renamed and on another set; its custom fields are not in the file and stay.
            row.Name = "Line 4b";
            // The central id is cleared, so the S1 asserted below can only come from
            // CentralStockName.
            row.CentralId = null;
            row.CostAllocationSetExternalId = "SET-B";
            row.CustomFields = null;
            // The stock configuration is given a container that resolves the custom field
            // repository. The other configurations in these tests get null.
            var configuration = new ImportExportStockConfiguration(Container(b => b.RegisterInstance(fields).As<ICustomFieldRepository>()));
            var imported = service.SetupInstance(Imported(row, configuration, "Name", "CentralStockName", "CostAllocationSetExternalId"));
            // The ids are resolved by SetupInstance, before any validation or update.
            Assert.Equal(("S1", "CS2"), (imported.CentralId, imported.CostAllocationSetId));

            using (new Principal(1))
            {
                Assert.Null(Key(validation.ValidateBeforeUpdate("S2", imported)));
                // This is a copy, so `imported` keeps SET-B for the update below.
                var unknownSet = ThroughFile(new[] { imported }).Single();
                unknownSet.CostAllocationSetExternalId = "SET-X";
                Assert.Equal("CASetNotExist", Key(validation.ValidateBeforeUpdate("S2", unknownSet)));
            }

            service.Update(imported, "S2");
            // The assert reads the satellite instance given to the repository. "North" is still
            // there although the row's custom fields were null.
            Assert.Equal(("Line 4b", "CS2", "North"), (satellite.Name, satellite.CostAllocationSetId, satellite.CustomFieldValues.Single().Value));
        }

        [Fact]
        public void StorageModulesExportTheirDeviceNamesAndAnImportedModuleIsLinkedToItsPair()
        {
            var carousel = new StorageDevice { Id = "SD1", Name = "Carousel", Manufacturer = "AutoCribTX750", Device = new Device { Id = "D1", Name = "Crib 1" } };
            var modules = new InMemoryStorageModuleRepository(new StorageModule { Id = "M1", Name = "Upper", Address = "111", StorageDeviceId = "SD1", StorageDevice = carousel });
            var service = new ImportExportStorageModuleService(new StorageModuleService(modules, new InMemoryStockLocationRepository(), _copier),
                new StorageDeviceIdStore(new InMemoryStorageDeviceRepository(carousel)), _copier);

            var row = ThroughFile(service.Get()).Single();
            Assert.Equal(("Carousel", "Crib 1"), (row.StorageDeviceName, row.DeviceName));

            // The file holds the module's columns only: the storage device comes back by its names.
            row.Id = "M2";
            row.Name = "Lower";
            row.Address = "115";
            // Both the id and the navigation are cleared, so the storage device can only come from
            // DeviceName and StorageDeviceName.
            row.StorageDeviceId = null;
            row.StorageDevice = null;
            service.Add(service.SetupInstance(Imported(row, new ImportExportStorageModuleConfiguration(null), "Name", "Address", "DeviceName", "StorageDeviceName")));

            var added = modules.Get("M2");
            // Adding M2 to the storage device of M1 links the two modules both ways: M2 to M1 here
            // and M1 to M2 below.
            Assert.Equal(("SD1", "M1"), (added.StorageDeviceId, added.ConnectedModuleId));
            Assert.Equal("M2", modules.Get("M1").ConnectedModuleId);
        }

        [Fact]
        public void StockLocationsExportTheirStorageNamesAndImportBackToIds()
        {
            // The internal ids are set so the import can be seen copying them from the storage
            // device and module it finds by name.
            var carousel = new StorageDevice { Id = "SD1", InternalId = 21, Name = "Carousel", Device = new Device { Id = "D1", Name = "Crib 1" } };
            var upper = new StorageModule { Id = "M1", InternalId = 31, Name = "Upper", StorageDeviceId = "SD1", StorageDevice = carousel };
            var locations = new InMemoryAdministrationStockLocationRepository(
                new StockLocation { Id = "L1", Name = "01-01", StorageDeviceId = "SD1", StorageModuleId = "M1" },
                new StockLocation { Id = "L2", Name = "Bin A", StorageDeviceId = "SD1" });
            var storageDevices = new InMemoryStorageDeviceRepository(carousel);
            var modules = new InMemoryStorageModuleRepository(upper);
            var service = new ImportExportStockLocationService(
                new Eldatix.TorvaNia.Stock.Services.Administration.AdministrationStockLocationService(locations, storageDevices, modules, null, null, null, null, _copier),
                new StorageDeviceIdStore(storageDevices), new StorageModuleIdStore(modules), _copier, new NoUnitOfWork());

            var rows = ThroughFile(service.Get()).OrderBy(x => x.Id).ToArray();
            Assert.Equal(("Crib 1", "Carousel", "Upper"), (rows[0].DeviceName, rows[0].StorageDeviceName, rows[0].StorageModuleName));
            Assert.Equal(("Crib 1", "Carousel", null), (rows[1].DeviceName, rows[1].StorageDeviceName, rows[1].StorageModuleName));

            var row = rows[0];
            row.Id = "L3";
            row.Name = "01-02";
            // Clearing the ids makes the import resolve the storage device and module from the
            // names in the row.
            row.StorageDeviceId = row.StorageModuleId = null;
            service.Add(service.SetupInstance(Imported(row, new ImportExportStockLocationConfiguration(null), "Name", "DeviceName", "StorageDeviceName", "StorageModuleName")));

            var added = locations.Get("L3");
            // 21 and 31 are the internal ids of the carousel and the module "Upper" set up above.
            Assert.Equal(("SD1", 21, "M1", 31), (added.StorageDeviceId, added.StorageDeviceInternalId, added.StorageModuleId, added.StorageModuleInternalId));
        }

        [Fact]
        public void ItemDeviceAssignmentsExportItemCodeAndDeviceNameAndImportBackToIds()
        {
            // The internal ids 11/12 and 3/4 are what the final assert expects copied onto the new
            // assignment.
            var items = new InMemoryItemRepository(
                new Item { Id = "I1", InternalId = 11, ExternalId = "PUMP", Type = ItemType.Durable },
                new Item { Id = "I2", InternalId = 12, ExternalId = "SEAL", Type = ItemType.Durable });
            var main = new StockEntity { Id = "S1", Type = StockType.Central };
            var devices = new InMemoryDeviceRepository(
                new Device { Id = "D1", InternalId = 3, Name = "Crib 1", Stock = main }, new Device { Id = "D2", InternalId = 4, Name = "Crib 2", Stock = main });
            var assignments = new InMemoryAdministrationItemDeviceAssignmentRepository(
                new ItemDeviceAssignment { Id = "A1", ItemId = "I1", DeviceId = "D1", MinQuantity = 2, MaxQuantity = 10 });
            var service = new ImportExportItemDeviceAssignmentService(new ItemDeviceAssignmentService(assignments, null, _copier),
                new ItemIdStore(items), new DeviceIdStore(devices), _copier, new NoUnitOfWork());
            // The import validates these rows with the program's item-device assignment validation.
            var validation = new Eldatix.TorvaNia.Stock.Services.Validation.ItemDeviceAssignmentValidationService(assignments,
                new InMemoryItemLocationAssignmentRepository(), devices, items, null, StockEventSource.AdministrationLog);
            var configuration = new ImportExportItemDeviceAssignmentConfiguration(null);
            var columns = new[] { "ItemExternalId", "DeviceName", "MinQuantity", "MaxQuantity" };

            var row = ThroughFile(service.Get()).Single();
            Assert.Equal(("PUMP", "Crib 1"), (row.ItemExternalId, row.DeviceName));

            // A null id makes the row a new assignment rather than an update of A1.
            row.Id = null;
            row.ItemId = row.DeviceId = null;
            row.ItemExternalId = "SEAL";
            row.DeviceName = "Crib 9";
            using (new Principal(1))
            {
                // An unknown device name leaves the device empty, which the validation refuses.
                Assert.Equal("NonExistentDeviceInAssignation", Key(validation.ValidateBeforeAdd(service.SetupInstance(Imported(ThroughFile(new[] { row }).Single(), configuration, columns)))));

                row.DeviceName = "Crib 2";
                var imported = service.SetupInstance(Imported(row, configuration, columns));
                Assert.Null(Key(validation.ValidateBeforeAdd(imported)));
                service.Add(imported);
            }

            var added = assignments.Items.Single(x => x.Id != "A1");
            // MaxQuantity 10 comes from A1's exported row, which the new row was made from.
            Assert.Equal(("I2", 12, "D2", 4, 10), (added.ItemId, added.ItemInternalId, added.DeviceId, added.DeviceInternalId, added.MaxQuantity));
        }

        // A carousel with one module and one location, the stock structure the assignment rows name.
        private static StockLocation Location()
        {
            // The storage device status is left at its default. Tests that need the storage device
            // checks passed set it to Active.
            var device = new Device { Id = "D1", Name = "Crib 1", DeviceInformation = new DeviceInformation { Status = default(DeviceStatus) } };
            // The carousel allows several items. The assignment test adds SEAL to L1, which
            // already holds PUMP.
            var carousel = new StorageDevice { Id = "SD1", Name = "Carousel", DeviceId = "D1", Device = device, Capabilities = StorageDeviceCapability.MultipleItemsAllowed };
            return new StockLocation
            {
                Id = "L1", InternalId = 41, Name = "01-01", StorageDeviceId = "SD1", StorageDevice = carousel, StorageModuleId = "M1",
                StorageModule = new StorageModule { Id = "M1", Name = "Upper", StorageDeviceId = "SD1" },
            };
        }

        [Fact]
        public void ItemLocationAssignmentsExportNamesAndRuleTextAndImportBackPastTheQuantityCheck()
        {
            var location = Location();
            location.StorageDevice.Status = StorageDeviceStatus.Active;
            var pump = new Item { Id = "I1", InternalId = 11, ExternalId = "PUMP", Type = ItemType.Durable, Status = ItemStatus.Released };
            var seal = new Item { Id = "I2", InternalId = 12, ExternalId = "SEAL", Type = ItemType.Durable, Status = ItemStatus.Released };
            var items = new InMemoryItemRepository(pump, seal);
            var assignments = new InMemoryItemLocationAssignmentRepository(new ItemLocationAssignment { Id = "A1", ItemId = "I1", LocationId = "L1", Quantity = 5 });
            var locations = new InMemoryStockLocationRepository(location);
            var service = new ImportExportItemLocationAssignmentService(new ItemLocationAssignmentService(assignments, null, _copier),
                new ItemIdStore(items), new StockLocationIdStore(locations), _copier, new NoUnitOfWork());
            var validation = new ImportExportItemLocationAssignmentValidationService(assignments, items, null, locations,
                new InMemorySerializedItemInstanceRepository(),
                new InMemoryItemDeviceAssignmentRepository(new ItemDeviceAssignment { Id = "DA1", ItemId = "I2", DeviceId = "D1" }), new GeneralSettings(), StockEventSource.AdministrationLog);
            var configuration = new ImportExportItemLocationAssignmentConfiguration(null);
            var columns = new[] { "ItemExternalId", "DeviceName", "StorageDeviceName", "StorageModuleName", "StockLocationName", "AssignmentRule" };

            var row = ThroughFile(service.Get()).Single();
            Assert.Equal(("PUMP", "Crib 1", "Carousel", "Upper", "01-01", "New"),
                (row.ItemExternalId, row.DeviceName, row.StorageDeviceName, row.StorageModuleName, row.StockLocationName, row.AssignmentRule));

            using (new Principal(1))
            {
                // The stored assignment may not come back with another quantity.
                var changed = ThroughFile(new[] { row }).Single();
                // A1 is stored with quantity 5, so 7 is a changed quantity.
                changed.Quantity = 7;
                Assert.Equal("ItemLocationQuantityCannotBeChanged", Key(validation.ValidateBeforeUpdate("A1", changed)));

                // A rule the converter does not know is reported on its column.
                var unknownRule = Imported(ThroughFile(new[] { row }).Single(), configuration, columns);
                ((ImportExportItemLocationAssignment)unknownRule.Instance).AssignmentRule = "Sometimes";
                // SetupInstance does not throw on an unknown rule. The error is put on the
                // AssignmentRule column's metadata.
                service.SetupInstance(unknownRule);
                Assert.StartsWith("Sometimes is not a valid value", unknownRule.Metadata["AssignmentRule"].Error);

                row.Id = null;
                row.ItemId = row.LocationId = null;
                // The new assignment starts with no quantity. Only PUMP's A1 holds stock at L1.
                row.Quantity = 0;
                row.ItemExternalId = "SEAL";
                row.AssignmentRule = "AnyLocation";
                var imported = service.SetupInstance(Imported(row, configuration, columns));
                Assert.Null(Key(validation.ValidateBeforeAdd(imported)));
                service.Add(imported);
            }

            var added = assignments.Items.Single(x => x.Id != "A1");
            // The rule text "AnyLocation" is converted to the enum value.
            Assert.Equal(("I2", 12, "L1", 41, LocationAssignmentRule.AnyLocation), (added.ItemId, added.ItemInternalId, added.LocationId, added.LocationInternalId, added.Rule));
        }

        [Fact]
        public void ItemLocationQuantitiesExportStockOfPlainItemsAndImportACountAsAWithdrawal()
        {
            var location = Location();
            var pump = new Item { Id = "I1", ExternalId = "PUMP", Type = ItemType.Durable, Status = ItemStatus.Released };
            var meter = new Item { Id = "I2", ExternalId = "METER", IsSerialized = true };
            var items = new InMemoryItemRepository(pump, meter);
            var stored = new ItemLocationAssignment { Id = "A1", ItemId = "I1", Item = pump, LocationId = "L1", Location = location, Quantity = 5, Rule = LocationAssignmentRule.AnyLocation };
            var assignments = new InMemoryItemLocationAssignmentRepository(stored,
                new ItemLocationAssignment { Id = "A2", ItemId = "I2", Item = meter, LocationId = "L1", Location = location });
            var locations = new InMemoryStockLocationRepository(location);
            var events = new SentEvents();
            var service = new ImportExportItemLocationQuantityService(events, new ItemLocationAssignmentService(assignments, null, _copier),
                new ItemIdStore(items), new StockLocationIdStore(locations), new NoUnitOfWork(), _copier);
            var validation = new ImportExportItemLocationQuantityValidationService(
                new Eldatix.TorvaNia.Stock.Services.Validation.ItemLocationAssignmentValidationService(assignments, items, locations,
                    new InMemorySerializedItemInstanceRepository(), new InMemoryItemDeviceAssignmentRepository(), StockEventSource.AdministrationLog),
                assignments, items, StockEventSource.AdministrationLog);
            var configuration = new ImportExportItemLocationQuantityConfiguration(null);

            // The serialized item's instances are counted one by one, not by quantity.
            var row = ThroughFile(service.Get()).Single();
            // The row carries A1's id and current quantity, 5, which the import matches against.
            Assert.Equal(("A1", "PUMP", 5, "AnyLocation", "01-01"), (row.Id, row.ItemExternalId, row.PhysicalQuantity, row.AssignmentRule, row.StockLocationName));

            // Counting 3 where 5 were stored is a withdrawal of 5 - 3 = 2. That is the event
            // asserted at the end.
            row.PhysicalQuantity = 3;
            var imported = service.SetupInstance(Imported(row, configuration, "Id", "PhysicalQuantity"));
            using (new Principal(1))
            {
                // A count may change only while the device is locked or its storage device is being edited.
                Assert.Equal("CannotPerformChangesWithinNotLockedDeviceOnNonEditableStorageDevice", Key(validation.ValidateBeforeUpdate("A1", imported)));
                location.StorageDevice.Status = StorageDeviceStatus.Active;
                Assert.Null(Key(validation.ValidateBeforeUpdate("A1", imported)));
                // The id stays A1 but the rule changes from AnyLocation. The row then no longer
                // matches a stored assignment.
                var otherRule = ThroughFile(new[] { imported }).Single();
                otherRule.AssignmentRule = "New";
                Assert.Equal("ItemLocationAssignmentDoesNotExist", Key(validation.ValidateBeforeUpdate("A1", otherRule)));
            }

            // The id is an imported column here, so the update is keyed by the row's own id.
            service.Update(imported, imported.Id);

            Assert.Equal(3, stored.Quantity);
            // The tuple is (event type name, assignment id, quantity, previous quantity) as
            // SentEvents records it.
            Assert.Equal(("WithdrawEvent", "A1", 2, 5), events.Sent.Single());
        }

        private static IContainer Container(Action<ContainerBuilder> register)
        {
            var builder = new ContainerBuilder();
            register(builder);
            return builder.Build();
        }

        private sealed class InMemoryStockRepository : ServicesInMemoryRepository<StockEntity>, IStockRepository
        {
            public InMemoryStockRepository(params StockEntity[] items) : base(items) { }
        }

        private sealed class InMemoryCostAllocationSetRepository : ServicesInMemoryRepository<CostAllocationSet>, ICostAllocationSetRepository
        {
            public InMemoryCostAllocationSetRepository(params CostAllocationSet[] items) : base(items) { }
        }

        private sealed class InMemoryStorageModuleRepository : ServicesInMemoryRepository<StorageModule>, IStorageModuleRepository
        {
            public InMemoryStorageModuleRepository(params StorageModule[] items) : base(items) { }
        }

        private sealed class InMemoryAdministrationStockLocationRepository : ServicesInMemoryRepository<StockLocation>, IAdministrationStockLocationRepository
        {
            public InMemoryAdministrationStockLocationRepository(params StockLocation[] items) : base(items) { }

            /// <summary>
            /// This repository cannot undelete. A call throws NotSupportedException.
            /// </summary>
            public bool Undelete(StockLocation entity) => throw new NotSupportedException();
        }

        private sealed class InMemoryAdministrationItemDeviceAssignmentRepository : ServicesInMemoryRepository<ItemDeviceAssignment>, IAdministrationItemDeviceAssignmentRepository
        {
            public InMemoryAdministrationItemDeviceAssignmentRepository(params ItemDeviceAssignment[] items) : base(items) { }

            public bool Undelete(ItemDeviceAssignment entity) => throw new NotSupportedException();
        }

        // The daily-use events the quantity import sends, as (event, assignment, quantity, previous quantity).
        private sealed class SentEvents : IEventSendingService
        {
            /// <summary>
            /// Events are recorded by type name instead of being sent, so a test can assert on
            /// them.
            /// </summary>
            public readonly List<(string, string, int, int)> Sent = new List<(string, string, int, int)>();

            public void Send<T>(ItemLocationAssignment assignment, int quantity, int previousQuantity, string serialNumber = null, string lotNumber = null)
                where T : DailyUseEvent, new() => Sent.Add((typeof(T).Name, assignment.Id, quantity, previousQuantity));

            public void SendMany<T>(IReadOnlyCollection<(ItemLocationAssignment assignment, int quantity, int previousQuantity, string serialNumber, string lotNumber)> withdrawsInfo)
                where T : DailyUseEvent, new() => Sent.AddRange(withdrawsInfo.Select(x => (typeof(T).Name, x.assignment.Id, x.quantity, x.previousQuantity)));
        }

        // The access-control users the import's user store reads (the access-control service is not called here).
        private sealed class AccessControlUsers : IAccessControlClientFactory, IAccessControlClient
        {
            private readonly UserProxy[] _users;

            public AccessControlUsers(params UserProxy[] users) => _users = users;

            /// <summary>
            /// The factory hands out itself, so every client the user store creates reads the same
            /// users.
            /// </summary>
            public IAccessControlClient Create() => this;
            public Task<IEnumerable<UserProxy>> GetUsersAsync() => Task.FromResult<IEnumerable<UserProxy>>(_users);
            /// <summary>
            /// Only the user list is answered. Any other access-control call throws and fails the
            /// test.
            /// </summary>
            public Task<CustomerMaxDeviceInfoProxy> GetCustomerMaxDeviceInfo(int customerId) => throw new NotSupportedException();
            public Task<IEnumerable<UserGroupProxy>> GetUserGroupsAsync() => throw new NotSupportedException();
            public Task<IEnumerable<UserProxy>> GetUsersSpecialAsync() => throw new NotSupportedException();
            public Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetAccessControlSettingDefaultsAsync() => throw new NotSupportedException();
            public Task<Eldatix.TorvaNia.AccessControl.Proxies.CustomerProxy> GetCustomerAsync() => throw new NotSupportedException();
        }

        // The purchase service is asked only before deletes, which these tests don't validate.
        private sealed class NoPurchaseClient : IPurchaseClientFactory
        {
            public IPurchaseClient Create() => null;
        }

        private sealed class GeneralSettings : IGeneralSettingsService
        {
            /// <summary>
            /// The item lifecycle and durable items are switched on, to match the Released, Durable
            /// items these tests use.
            /// </summary>
            public GeneralSettingGroup GetGeneralSettingGroup() => new GeneralSettingGroup { CustomerSettings = new CustomerSettingsGroup { EnableItemsLifecycle = true, AllowDurableItems = true } };
            /// <summary>
            /// The time zone is fixed to UTC, so results don't depend on the machine's zone.
            /// </summary>
            public Eldatix.TorvaNia.Domain.Model.TimeZoneInfoView CurrentTimeZone() => new Eldatix.TorvaNia.Domain.Model.TimeZoneInfoView { Id = TimeZoneInfo.Utc.Id };
            public DayOfWeek FirstDayOfWeek() => DayOfWeek.Monday;
            public void UpdateGeneralSettingsGroup(GeneralSettingGroup group) => throw new NotSupportedException();
        }
    }
}
