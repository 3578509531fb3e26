using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// The shop floor's storage hardware: daily-use module edits merged over the central modules, the names of tray
    /// locations, and the device profiles with their lock state and warehouse users.
    /// </summary>
    public class DailyUseStorageTests
    {
        [Fact]
        public void ModuleEditsOverlayTheCentralModuleUntilItChangesAgain()
        {
            // The central modules carry versions; an edit is tied to the version it was made on.
            var drawer = new StorageModule { Id = "M1", Name = "Drawer", StorageDeviceId = "SD", Order = 1, Address = "1", Version = 3 };
            var shelf = new StorageModule { Id = "M2", Name = "Shelf", StorageDeviceId = "SD", Order = 2, Address = "2", Version = 1 };
            var overlays = new InMemoryDailyUseStorageModuleRepository();
            // A fresh copier here; the services take it only to copy entities.
            var service = new DailyUseStorageModuleService(overlays, new InMemoryStorageDeviceRepository(new StorageDevice { Id = "SD", DeviceId = "D" }),
                new InMemoryStorageModuleRepository(drawer, shelf), new ObjectCopier());

            // The edit is matched to the central module by order and address and takes its id.
            service.Add(new DailyUseStorageModule { Name = "Renamed", StorageDeviceId = "SD", Order = 1, Address = "1" });
            Assert.Equal("Renamed", service.GetEntitiesViews("D", "SD").Single(x => x.Id == "M1").Name);
            // Raising the central version makes the edit stale, so the central name shows again.
            drawer.Version = 4;
            Assert.Equal("Drawer", service.GetEntitiesViews("D").Single(x => x.Id == "M1").Name);

            // Deleting a module without an edit stores a deleted copy; the central module stays.
            Assert.True(service.Delete("M2"));
            Assert.Equal(new[] { "M1" }, service.GetEntitiesViews("D").Select(x => x.Id));
            Assert.False(shelf.IsDeleted);
            // An unknown id is not deleted and gives false.
            Assert.False(service.Delete("none"));
        }

        [Fact]
        public void ModuleNameIsTakenFromTheEditThatTheMergeShows()
        {
            var drawer = new StorageModule { Id = "M1", Name = "Drawer", StorageDeviceId = "SD", Order = 1, Address = "1", Version = 3 };
            var service = new DailyUseStorageModuleService(new InMemoryDailyUseStorageModuleRepository(),
                new InMemoryStorageDeviceRepository(new StorageDevice { Id = "SD", DeviceId = "D" }), new InMemoryStorageModuleRepository(drawer), new ObjectCopier());

            service.Add(new DailyUseStorageModule { Name = "Renamed", StorageDeviceId = "SD", Order = 1, Address = "1" });

            Assert.Equal("Renamed", service.GetStorageModuleName("M1"));
        }

        [Fact]
        public void TrayLocationsAreNumberedPerLevelAndNestedOnesAfterTheirBase()
        {
            // Tray(id, X, Y, Z, size). Z is the level. A1 and A2 lie inside A's ten-by-ten
            // footprint, so they count as nested in it.
            var locations = new[]
            {
                Tray("B", 10, 10, 0, 10), Tray("A", 0, 10, 0, 10), Tray("A1", 1, 9, 0, 2), Tray("A2", 5, 9, 0, 2), Tray("C", 0, 10, 1, 10)
            };

            // The naming touches no collaborator, so all three may be null.
            new TrayStockLocationService(null, null, null).UpdateTrayLocationNames(locations);

            // Level 0 gives A (X 0) the number 1 and B (X 10) the number 2. A1 and A2 follow as
            // 0-1-1 and 0-1-2. C alone on level 1 is 1-1.
            Assert.Equal(new[] { "0-2", "0-1", "0-1-1", "0-1-2", "1-1" }, locations.Select(x => x.Name));
        }

        [Fact]
        public void ARotatorLocationUpdatedWithinItsOwnRangeIsUpdatedNotDeleted()
        {
            // Stored at position 10 with 5 positions (127 mm); the update keeps the position and grows it to 6.
            var stored = new StockLocationView { Id = "L1", StorageModuleId = "M", Z = 10, Dimension = new Dimension { Y = 127 } };
            // The fake records each call by name and arguments. It answers only GetEntitiesViews;
            // every other call returns null.
            var locations = new InterfaceFake<IDailyUseStockLocationService>((name, args) => name == "GetEntitiesViews" ? new[] { stored }.AsQueryable() : null);
            var modules = new InterfaceFake<IDailyUseStorageModuleService>((name, args) =>
                name == "GetEntitiesViews" ? new[] { new StorageModuleView { Id = "M", StorageDeviceId = "SD" } }.AsQueryable() : null);
            // No item sits in any location, so nothing blocks the change.
            var assignments = new InterfaceFake<IDailyUseItemLocationAssignmentService>((name, args) => new ItemLocationAssignmentView[0].AsQueryable());
            var service = new RotatorStorageLocationService(locations.Object, modules.Object, assignments.Object, null, null, null, null);

            // Index 10 matches the stored Z of 10; height 6 is one position more than the stored
            // 5.
            service.Update(new RotatorStorageLocationView { Id = "L1", StorageModuleId = "M", Index = 10, Height = 6 }, "D");

            Assert.DoesNotContain(locations.Calls, c => c.StartsWith("Delete("));
            // The recorded call ends with the location id, which proves L1 itself was updated.
            Assert.Contains(locations.Calls, c => c.StartsWith("Update(") && c.EndsWith(",L1)"));
        }

        [Fact]
        public void IdentityProfilesLockAllButActiveDevicesAndListWarehouseUsers()
        {
            // Only the Locked status locks a profile; Unknown leaves D3 unlocked, like Active D1.
            var devices = new InMemoryDeviceRepository(Device("D1", DeviceStatus.Active), Device("D2", DeviceStatus.Locked), Device("D3", DeviceStatus.Unknown));
            // Ann has the warehouse right and is allowed. Bob has read only and is disallowed. The
            // group "team" lands among the disallowed groups.
            var acls = new InMemoryDeviceAclRepository(
                new DeviceAcl { Id = "A1", DeviceId = "D1", Name = "ann", Type = AclType.User, Permissions = AccessRight.Warehouse | AccessRight.Read },
                new DeviceAcl { Id = "A2", DeviceId = "D1", Name = "bob", Type = AclType.User, Permissions = AccessRight.Read },
                new DeviceAcl { Id = "A3", DeviceId = "D1", Name = "team", Type = AclType.Group, Permissions = AccessRight.Read });

            var profiles = new DeviceViewService(null, null, devices, acls, null, null).GetIdentityProfiles().ToDictionary(x => x.Id);

            Assert.Equal(new[] { false, true, false }, new[] { "D1", "D2", "D3" }.Select(x => profiles[x].IsLocked));
            Assert.Equal(new[] { "ann" }, profiles["D1"].AllowedUsers);
            Assert.Equal(new[] { "bob" }, profiles["D1"].DisallowedUsers);
            Assert.Equal(new[] { "team" }, profiles["D1"].DisallowedUserGroups);
            // D2 has no ACL entries, so its user lists are empty, not null.
            Assert.Empty(profiles["D2"].AllowedUsers);
        }

        /// <summary>
        /// A square tray of the given size in module "M".
        /// </summary>
        private static TrayStockLocationView Tray(string id, int x, int y, int z, int size) =>
            new TrayStockLocationView { Id = id, StorageModuleId = "M", X = x, Y = y, Z = z, Dimension = new Dimension { X = size, Y = size } };

        private static Device Device(string id, DeviceStatus status) =>
            new Device { Id = id, Name = id, DeviceSettings = new DeviceSettings(), DeviceInformation = new DeviceInformation { Status = status } };

        private sealed class InMemoryDailyUseStorageModuleRepository : ServicesInMemoryRepository<DailyUseStorageModule>, IDailyUseStorageModuleRepository
        {
        }

        private sealed class InMemoryStorageModuleRepository : ServicesInMemoryRepository<StorageModule>, IStorageModuleRepository
        {
            public InMemoryStorageModuleRepository(params StorageModule[] items) : base(items) { }
        }

        private sealed class InMemoryDeviceAclRepository : ServicesInMemoryRepository<DeviceAcl>, IDeviceAclRepository
        {
            public InMemoryDeviceAclRepository(params DeviceAcl[] items) : base(items) { }
        }
    }
}
