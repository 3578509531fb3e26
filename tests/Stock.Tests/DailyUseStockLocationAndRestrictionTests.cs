using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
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
    /// Daily-use stock locations, item/device assignments, quantity limits and their validation,
    /// run on in-memory repositories.
    /// </summary>
    public class DailyUseStockLocationAndRestrictionTests
    {
        /// <summary>
        /// Plain in-memory stores for the repository interfaces the services take.
        /// </summary>
        private sealed class InMemoryDailyUseStockLocationRepository : ServicesInMemoryRepository<DailyUseStockLocation>, IDailyUseStockLocationRepository { }
        private sealed class InMemoryStorageModuleRepository : ServicesInMemoryRepository<StorageModule>, IStorageModuleRepository
        {
            public InMemoryStorageModuleRepository(params StorageModule[] items) : base(items) { }
        }
        private sealed class InMemoryDailyUseStorageModuleRepository : ServicesInMemoryRepository<DailyUseStorageModule>, IDailyUseStorageModuleRepository { }
        private sealed class InMemoryDailyUseItemDeviceAssignmentRepository : ServicesInMemoryRepository<DailyUseItemDeviceAssignment>, IDailyUseItemDeviceAssignmentRepository
        {
            /// <summary>
            /// Clears the deleted flag on the stored object itself; false only when the id is
            /// unknown.
            /// </summary>
            public bool Undelete(string id)
            {
                var item = Get(id);
                if (item != null) item.IsDeleted = false;
                return item != null;
            }
        }
        private sealed class InMemoryDailyUseSerializedItemInstanceRepository : ServicesInMemoryRepository<DailyUseSerializedItemInstance>, IDailyUseSerializedItemInstanceRepository { }
        private sealed class InMemoryPickQuantityRestrictionRepository : ServicesInMemoryRepository<PickQuantityRestriction>, IPickQuantityRestrictionRepository
        {
            public InMemoryPickQuantityRestrictionRepository(params PickQuantityRestriction[] items) : base(items) { }
        }
        private sealed class InMemoryShiftQuantityRestrictionRepository : ServicesInMemoryRepository<ShiftQuantityRestriction>, IShiftQuantityRestrictionRepository
        {
            public InMemoryShiftQuantityRestrictionRepository(params ShiftQuantityRestriction[] items) : base(items) { }
        }
        private sealed class InMemoryTimePeriodQuantityRestrictionRepository : ServicesInMemoryRepository<TimePeriodQuantityRestriction>, ITimePeriodQuantityRestrictionRepository
        {
            public InMemoryTimePeriodQuantityRestrictionRepository(params TimePeriodQuantityRestriction[] items) : base(items) { }
        }
        private sealed class InMemoryPickRepository : ServicesInMemoryRepository<Pick>, IPickRepository
        {
            public InMemoryPickRepository(params Pick[] items) : base(items) { }
        }
        private sealed class InMemorySettingsViewRepository : ServicesInMemoryRepository<SettingsView>, ISettingsViewRepository
        {
            public InMemorySettingsViewRepository(params SettingsView[] items) : base(items) { }
        }

        // The device view service answers only the active cost-allocation set the limits ask for.
        private sealed class NoCostAllocationSetDeviceViews : IDeviceViewService
        {
            public IQueryable<DeviceInfoView> GetDevicesView() => throw new NotSupportedException();
            public IQueryable<DeviceInfoView> GetIdentityProfiles() => throw new NotSupportedException();
            /// <summary>
            /// No device has an active cost-allocation set. Every other member throws, so a call to
            /// one fails the test.
            /// </summary>
            public string GetActiveCASet(string deviceId) => null;
            public bool IsDeviceForReturnAllPicks(string deviceId) => throw new NotSupportedException();
        }

        /// <summary>
        /// One copier for all tests; it holds no per-test state here.
        /// </summary>
        private static readonly ObjectCopier Copier = new ObjectCopier();

        // Device D1 holds the rack S1 (with the controlled module M1) and the coil machine S2; D2 holds S3.
        private static (DailyUseStockLocationService Service, InMemoryDailyUseStockLocationRepository Edits, DailyUseStorageModuleService Modules, InMemoryStorageDeviceRepository Devices) StockLocations()
        {
            var rack = new StorageDevice { Id = "S1", DeviceId = "D1", Name = "Rack", DeviceType = DeviceType.StorageCabinet, Manufacturer = "M" };
            var coil = new StorageDevice { Id = "S2", DeviceId = "D1", Name = "Coil", DeviceType = DeviceType.CoilMachine };
            var other = new StorageDevice { Id = "S3", DeviceId = "D2", Name = "Other", DeviceType = DeviceType.StorageCabinet };
            var devices = new InMemoryStorageDeviceRepository(rack, coil, other);
            // M1 is controlled and has order 2; the recycle result reports that order.
            var modules = new InMemoryStorageModuleRepository(new StorageModule { Id = "M1", StorageDeviceId = "S1", Name = "Top", Order = 2, IsControlled = true, Version = 1 });
            var locations = new InMemoryStockLocationRepository(
                new StockLocation { Id = "L1", StorageDeviceId = "S1", StorageModuleId = "M1", Name = "A1", Version = 5 },
                new StockLocation { Id = "L2", StorageDeviceId = "S2", Name = "B1", Version = 2, HandlingRecycle = true, Status = StockLocationStatus.Disabled },
                new StockLocation { Id = "L3", StorageDeviceId = "S3", Name = "C1", Version = 1 });
            // The location service gets the module service, so module edits reach location display
            // names such as "Rack-Top-A1x".
            var moduleService = new DailyUseStorageModuleService(new InMemoryDailyUseStorageModuleRepository(), devices, modules, Copier);
            var edits = new InMemoryDailyUseStockLocationRepository();
            return (new DailyUseStockLocationService(edits, locations, devices, modules, moduleService, Copier), edits, moduleService, devices);
        }

        [Fact]
        public void StockLocationEditsOverlayTheStoredLocationsPerDeviceStorageDeviceAndModule()
        {
            // Each call builds fresh repositories, so edits made in one test never reach another.
            var (service, edits, _, _) = StockLocations();

            // An edit based on the stored version 5 wins the tie; a newer stored version would win.
            service.Add(new DailyUseStockLocation { Id = "L1", StorageDeviceId = "S1", StorageModuleId = "M1", Name = "A1x", HandlingRecycle = true });
            Assert.Equal(5, edits.Items.Single().LinkedEntityVersion);

            // The arguments filter by device, storage device and module; null leaves that filter
            // out.
            var rackLocations = service.GetEntitiesViews("D1", "S1", null).ToArray();
            Assert.Equal(("L1", "A1x", "Rack-Top-A1x"), (rackLocations.Single().Id, rackLocations.Single().Name, rackLocations.Single().DisplayName));
            // D1 covers S1 and S2, so L3 on D2 is left out.
            Assert.Equal(new[] { "L1", "L2" }, service.GetEntitiesViews("D1").Select(x => x.Id).OrderBy(x => x));
            Assert.Equal(new[] { "L1" }, service.GetEntitiesViews("D1", null, "M1").Select(x => x.Id));

            // Recycling takes the enabled recycling location; the coil machine's one is disabled.
            var recycle = service.GetLocationsForRecycle("D1");
            // L1 qualifies only through its edit's HandlingRecycle; the stored L1 does not
            // recycle.
            Assert.Equal(("L1", "Rack", "Top", 2), (recycle.LocationId, recycle.StorageDeviceName, recycle.StorageModuleName, recycle.StorageModuleOrder));

            // Deleting a location that has no edit yet stores a deleted edit over the stored one.
            Assert.True(service.Delete("L2"));
            Assert.True(edits.Items.Single(x => x.Id == "L2").IsDeleted);
            Assert.Equal(new[] { "L1" }, service.GetEntitiesViews("D1").Select(x => x.Id));
            // A deleted location gives no view at all, not a flagged one.
            Assert.Null(service.GetView("L2"));
            Assert.Equal("Rack-Top-A1x", service.GetView("L1").DisplayName);
        }

        [Fact]
        public void StockLocationWithoutNameIsNamedFromTheLetterAndNumberRangesOfItsDevice()
        {
            var (service, edits, _, devices) = StockLocations();
            // The ranges go on the repository's own object after the service is built, so the
            // service must read them when Add runs.
            var other = devices.Get("S3");
            other.FirstDimension = new Range { From = "A", To = "C" };
            other.SecondDimension = new Range { From = "1", To = "9" };
            other.ThirdDimension = new Range { From = "1", To = "9" };

            // X 2 picks the second letter of A..C, "B". Y 1 and Z 3 appear as two-digit numbers,
            // giving "B-01-03".
            service.Add(new DailyUseStockLocation { StorageDeviceId = "S3", X = 2, Y = 1, Z = 3 });
            Assert.Equal("B-01-03", edits.Items.Single().Name);
        }

        [Fact]
        public void StockLocationValidationChecksDeviceRecycleNameAndModule()
        {
            var (service, _, modules, devices) = StockLocations();
            // The validation gets its own empty edit store. The name clash at A1 therefore comes
            // from the stored L1 seen through the service.
            var validation = new DailyUseStockLocationValidationService(new InMemoryDailyUseStockLocationRepository(), service, modules,
                new ReadOnlySettingsService(new InMemorySettingsViewRepository(new SettingsView { Id = "1", AreDurableItemsAllowed = false })),
                devices, new DailyUseEventSource());
            // The key of the first critical message, or null when nothing is critical; null means
            // the entity passes.
            string Key(EntityValidationResult result) =>
                result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;

            // Validation runs inside a principal scope that ends with the using block.
            using (new Principal(1))
            {
                // S9 is not a storage device in the repository.
                Assert.Equal("StockLocationWithoutStorageDevice", Key(validation.ValidateBeforeAdd(new DailyUseStockLocation { Id = "N", StorageDeviceId = "S9", Name = "X" })));
                // S2 is the coil machine, which may not take a recycling location.
                Assert.Equal("CoilStorageDevicesCannotHandleRecycleOrService", Key(validation.ValidateBeforeAdd(new DailyUseStockLocation { Id = "N", StorageDeviceId = "S2", Name = "X", HandlingRecycle = true })));
                Assert.Equal("HasNonUniqueName", Key(validation.ValidateBeforeAdd(new DailyUseStockLocation { Id = "N", StorageDeviceId = "S1", StorageModuleId = "M1", Name = "A1" })));
                // M9 does not exist and is reported under the non-controlled-module key.
                Assert.Equal("CannotAddLocationToNonControlledModule", Key(validation.ValidateBeforeAdd(new DailyUseStockLocation { Id = "N", StorageDeviceId = "S1", StorageModuleId = "M9", Name = "A2" })));
                // The same module with an unused name passes, so the clash at A1 came from the
                // name alone.
                Assert.Null(Key(validation.ValidateBeforeAdd(new DailyUseStockLocation { Id = "N", StorageDeviceId = "S1", StorageModuleId = "M1", Name = "A2" })));
                Assert.Equal("RecycleIsNotAllowedByCurrentInstallationType", Key(validation.ValidateBeforeGetLocationsForRecycle("D1")));
            }
        }

        [Fact]
        public void ItemDeviceAssignmentEditTakesTheMasterIdAndShowsUntilTheMasterMovesOn()
        {
            var master = new ItemDeviceAssignment { Id = "A1", ItemId = "I1", DeviceId = "D1", Version = 3, MaxQuantity = 10, IsConsignment = true };
            var edits = new InMemoryDailyUseItemDeviceAssignmentRepository();
            // The null collaborators are not reached by Add, GetView and Delete in this test.
            var service = new DailyUseItemDeviceAssignmentService(edits, new InMemoryItemRepository(), null, null, null,
                new InMemoryItemDeviceAssignmentRepository(master), null, null, null, new InMemoryDeviceRepository(), null, null, Copier);

            // No id is given. The edit is matched to the master by item and device.
            service.Add(new DailyUseItemDeviceAssignment { ItemId = "I1", DeviceId = "D1", MaxQuantity = 20, IsConsignment = false });

            var edit = edits.Items.Single();
            // The consignment flag comes from the master (true), not from the edit (false).
            // MaxQuantity still comes from the edit.
            Assert.Equal(("A1", 3, true), (edit.Id, edit.LinkedEntityVersion, edit.IsConsignment));
            Assert.Equal(20, service.GetView("D1", "I1").MaxQuantity);

            // The master moved on and the edit is no longer pending: the master values show again.
            master.Version = 4;
            Assert.Equal(10, service.GetView("D1", "I1").MaxQuantity);
            // Unless the edit still waits for synchronization.
            edit.PendingSynchronization = true;
            Assert.Equal(20, service.GetView("D1", "I1").MaxQuantity);

            // Deleting marks the edit, not the master; the view then disappears.
            Assert.True(service.Delete("A1"));
            Assert.True(edit.IsDeleted);
            Assert.Null(service.GetView("D1", "I1"));
        }

        [Fact]
        public void ItemQuantityLimitIsTheStrictestOfPickShiftPeriodAndJobCostRules()
        {
            // All times are relative to now, so the shift and period windows hold whenever the
            // test runs.
            var utcNow = DateTimeOffset.UtcNow;
            var picks = new InMemoryPickRepository(
                new Pick { Id = "P1", UserName = "anna", ItemId = "I1", Quantity = 2, CreatedOn = utcNow.AddMinutes(-5) },
                new Pick { Id = "P2", UserName = "anna", ItemId = "I2", Quantity = 1, CreatedOn = utcNow.AddMinutes(-30) },
                new Pick { Id = "P3", UserName = "anna", ItemId = "I2", Quantity = 5, CreatedOn = utcNow.AddDays(-2) });
            var service = new DailyUseQuantityRestrictionService(
                new InMemoryPickQuantityRestrictionRepository(
                    new PickQuantityRestriction { Id = "R1", ItemId = "I1", Type = AclType.User, Name = "anna", NumberOfPieces = 5 },
                    new PickQuantityRestriction { Id = "R2", ItemId = "I1", Type = AclType.Role, Name = "workers", NumberOfPieces = 1 },
                    new PickQuantityRestriction { Id = "R3", ItemId = "I2", Type = AclType.Role, Name = "workers", NumberOfPieces = 4 }),
                // A shift that began an hour ago (local time is UTC here) and runs another hour.
                new InMemoryShiftQuantityRestrictionRepository(
                    new ShiftQuantityRestriction { Id = "R4", ItemId = "I1", Type = AclType.Role, Name = "workers", NumberOfPieces = 6, From = utcNow.UtcDateTime.AddHours(-1), To = utcNow.UtcDateTime.AddHours(1) }),
                new InMemoryTimePeriodQuantityRestrictionRepository(
                    new TimePeriodQuantityRestriction { Id = "R5", ItemId = "I2", Type = AclType.Role, Name = "workers", NumberOfPieces = 3, TimePeriodInTicks = TimeSpan.FromDays(1).Ticks }),
                picks,
                new InMemoryItemRepository(new Item { Id = "I3", UsageCost = new UsageCost { Structure = UsageCostStructure.Job } }, new Item { Id = "I4", UsageCost = new UsageCost() }),
                new ReadOnlySettingsService(new InMemorySettingsViewRepository(new SettingsView { Id = "1", TimeZoneInfo = "UTC", UseCostAllocation = false })),
                new NoCostAllocationSetDeviceViews());

            // Anna asks as a member of the role "workers" at device D1.
            var limits = service.GetItemsQuantityLimit(new[] { "I1", "I2", "I3", "I4" }, "anna", "workers", "D1");

            // I1: the user's per-pick 5 replaces the role's 1; the shift leaves 6 - 2 = 4.
            // I2: per pick 4; the day leaves 3 - 1 = 2 (the older pick is outside the period).
            // I3: job-costed without cost allocation. I4: no rule.
            Assert.Equal(4, limits["I1"]);
            Assert.Equal(2, limits["I2"]);
            Assert.Equal(0, limits["I3"]);
            // int.MaxValue stands for no limit at all.
            Assert.Equal(int.MaxValue, limits["I4"]);
        }

        [Fact]
        public void SerializedItemCommentsNeedTextOfAtMost4000CharactersAndAnExistingInstance()
        {
            var (locations, _, _, _) = StockLocations();
            var instances = new DailyUseSerializedItemInstanceService(new InMemoryDailyUseSerializedItemInstanceRepository(), new InMemoryItemRepository(), locations,
                new InMemorySerializedItemInstanceRepository(new SerializedItemInstance { Id = "SI1", ItemId = "I1", SerialNumber = "SN1", Version = 1 }),
                new InMemoryDeviceRepository(), Copier);
            var validation = new DailyUseSerializedItemInstanceCommentValidationService(instances, StockEventSource.DailyUseInstanceLog);
            string Key(EntityValidationResult result) =>
                result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;

            using (new Principal(1))
            {
                Assert.Equal("CommentWithoutText", Key(validation.ValidateBeforeAdd(new DailyUseSerializedItemInstanceComment { EntityId = "SI1" })));
                // One character over the limit is refused.
                Assert.Equal("MaximalCommentLengthReached", Key(validation.ValidateBeforeAdd(new DailyUseSerializedItemInstanceComment { EntityId = "SI1", Text = new string('a', 4001) })));
                Assert.Equal("MissingSerializedItemInstanceId", Key(validation.ValidateBeforeAdd(new DailyUseSerializedItemInstanceComment { Text = "worn" })));
                Assert.Equal("NonExistentSerializedItemInstance", Key(validation.ValidateBeforeAdd(new DailyUseSerializedItemInstanceComment { EntityId = "SI9", Text = "worn" })));
                // Exactly 4000 characters pass, so the limit includes 4000.
                Assert.Null(Key(validation.ValidateBeforeAdd(new DailyUseSerializedItemInstanceComment { EntityId = "SI1", Text = new string('a', 4000) })));
            }
        }
    }
}
