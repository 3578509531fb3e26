using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using TorvaNia.Services.Tests;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// The shop floor's cost-allocation choice: the values offered per level from the structures of the device's
    /// active set, the items a chosen structure allows, and the definitions' views with their thumbnails.
    /// </summary>
    public class DailyUseCostAllocationTests
    {
        /// <summary>
        /// S1 and S4 are the tester's own structures, S2 is a role structure without a name, and S3
        /// belongs to another user. X lies in set OTHER, which the device's override leaves out.
        /// </summary>
        private readonly InMemoryStructureRepository _structures = new InMemoryStructureRepository(
            Structure("S1", "D0a", "D1a", "tester", AclType.User, "I1"),
            Structure("S2", "D0b", "D1b", null, AclType.Role, "I2"),
            Structure("S3", "D0a", "D1b", "other", AclType.User, "I3"),
            Structure("S4", "D0a", "D1a", "tester", AclType.User, "I4"),
            new CostAllocationStructure { Id = "X", SetId = "OTHER", Level0Id = "L0", Definition0Id = "D0c", Name = "tester", AclType = AclType.User });
        private readonly InMemoryPrivilegesRepository _privileges = new InMemoryPrivilegesRepository();
        /// <summary>
        /// D1c is not active, since IsActive keeps its default of false. D0c is used only by the
        /// structure of set OTHER.
        /// </summary>
        private readonly InMemoryDefinitionRepository _definitions = new InMemoryDefinitionRepository(
            Definition("D0a", "L0"), Definition("D0b", "L0"), Definition("D0c", "L0"),
            Definition("D1a", "L1"), Definition("D1b", "L1"), new CostAllocationDefinition { Id = "D1c", LevelId = "L1", Value = "D1c" });
        /// <summary>
        /// T1 is D1a's own thumbnail. T2 belongs to level L1 and is the fallback for that level's
        /// definitions.
        /// </summary>
        private readonly InMemoryThumbnailRepository _thumbnails = new InMemoryThumbnailRepository(
            new EntityThumbnail { Id = "T1", EntityType = "CostAllocationDefinition", EntityId = "D1a" },
            new EntityThumbnail { Id = "T2", EntityType = "CostAllocationLevel", EntityId = "L1" });
        private readonly DailyUseCostAllocationStructureService _service;

        public DailyUseCostAllocationTests()
        {
            // The device overrides its stock's set with S; the structures of other sets stay out.
            var devices = new InMemoryDeviceRepository(new Device
            {
                Id = "DEV", OverrideStockCostAllocationSet = true, CostAllocationSetId = "S",
                Stock = new Eldatix.TorvaNia.Stock.Stock { CostAllocationSetId = "OTHER" }
            });
            var deviceView = new DeviceViewService(null, null, devices, null, null, null);
            // The only ACL row gives the tester Create on I4 but not Read.
            _service = new DailyUseCostAllocationStructureService(_structures, _definitions,
                new InMemoryItemAclRepository(new ItemAcl { Id = "A", ItemId = "I4", Name = "tester", Type = AclType.User, Permissions = AccessRight.Create }),
                _thumbnails, _privileges, deviceView, new ObjectCopier());
        }

        [Fact]
        public void ValuesForLevelFollowThePreviousChoiceAndTheUsersStructures()
        {
            using (new Principal(1))
            {
                // D0c is not offered: its only structure is outside the device's set.
                Assert.Equal(new[] { "D0a", "D0b" }, Values("L0"));
                // After D0a only the tester's own structures are left; S3 belongs to another user.
                var views = _service.GetValuesForLevel("tester", null, "L1", new[] { "D0a" }, null, "DEV").ToArray();
                Assert.Equal(new[] { "D1a" }, views.Select(x => x.CostAllocationDefinitionId));
                Assert.Equal(("D1a", "CostAllocationDefinition"), (views[0].ThumbnailInfo.EntityId, views[0].ThumbnailInfo.EntityType));
                // I2 occurs only in S2, which goes through D0b, so nothing is left after D0a.
                Assert.Empty(Values("L1", "D0a", itemId: "I2"));

                // A user allowed to override the rules gets every active definition of the level; D1b falls back
                // to the level's thumbnail.
                _privileges.Items.Add(new ShopFloorPrivileges { Id = "P", Name = "tester", Type = AclType.User, CanOverrideCaRules = true });
                var all = _service.GetValuesForLevel("tester", null, "L1", new[] { "D0a" }, null, "DEV").ToArray();
                // D1b now comes in even though only another user's structure uses it. D1c stays
                // out because it is inactive.
                Assert.Equal(new[] { "D1a", "D1b" }, all.Select(x => x.Id));
                Assert.Equal(("L1", "CostAllocationLevel"), (all[1].ThumbnailInfo.EntityId, all[1].ThumbnailInfo.EntityType));
            }
        }

        [Fact]
        public void ItemIdsOfAStructureDropItemsWhoseAclDeniesRead()
        {
            using (new Principal(1))
            {
                // I4's only ACL row for the tester lacks Read; I1 has none and passes.
                Assert.Equal(new[] { "I1" }, _service.GetItemIds("DEV", "tester", null, new[] { "D0a", "D1a" }).ToArray());
                // A set without structures lifts the restriction (a single null id).
                _structures.Items.Clear();
                // The single null means no item restriction, not an empty result.
                Assert.Equal(new string[] { null }, _service.GetItemIds("DEV", "tester", null, new[] { "D0a" }).ToArray());
            }
        }

        [Fact]
        public void DefinitionViewsCarryTheirOwnOrTheLevelsThumbnail()
        {
            var service = new DailyUseCostAllocationDefinitionService(_definitions, _thumbnails, new ObjectCopier());

            var views = service.GetViews().ToDictionary(x => x.Id);

            // GetViews returns inactive definitions too: D1c is counted among the six.
            Assert.Equal(6, views.Count);
            Assert.Equal("CostAllocationDefinition", views["D1a"].ThumbnailInfo.EntityType);
            Assert.Equal("L1", views["D1c"].ThumbnailInfo.EntityId);
            // Neither D0a nor its level L0 has a thumbnail, so there is nothing to fall back to.
            Assert.Null(views["D0a"].ThumbnailInfo);
        }

        /// <summary>
        /// The ids are sorted so that the assertions do not depend on the service's order. No
        /// previous choice is passed as an empty array, not as null.
        /// </summary>
        private string[] Values(string levelId, string previous = null, string itemId = null) =>
            _service.GetValuesForLevel("tester", null, levelId, previous == null ? new string[0] : new[] { previous }, itemId, "DEV")
                .Select(x => x.CostAllocationDefinitionId).OrderBy(x => x).ToArray();

        private static CostAllocationStructure Structure(string id, string d0, string d1, string name, AclType type, string itemId) =>
            new CostAllocationStructure
            {
                Id = id, SetId = "S", Level0Id = "L0", Definition0Id = d0, Level1Id = "L1", Definition1Id = d1,
                Name = name, AclType = type, ItemId = itemId
            };

        private static CostAllocationDefinition Definition(string id, string levelId) =>
            new CostAllocationDefinition { Id = id, LevelId = levelId, Value = id, IsActive = true };

        private sealed class InMemoryStructureRepository : ServicesInMemoryRepository<CostAllocationStructure>, ICostAllocationStructureRepository
        {
            public InMemoryStructureRepository(params CostAllocationStructure[] items) : base(items) { }
        }

        private sealed class InMemoryDefinitionRepository : ServicesInMemoryRepository<CostAllocationDefinition>, ICostAllocationDefinitionRepository
        {
            public InMemoryDefinitionRepository(params CostAllocationDefinition[] items) : base(items) { }
        }

        private sealed class InMemoryThumbnailRepository : ServicesInMemoryRepository<EntityThumbnail>, IEntityThumbnailRepository
        {
            public InMemoryThumbnailRepository(params EntityThumbnail[] items) : base(items) { }
        }

        private sealed class InMemoryItemAclRepository : ServicesInMemoryRepository<ItemAcl>, IItemAclRepository
        {
            public InMemoryItemAclRepository(params ItemAcl[] items) : base(items) { }
        }

        /// <summary>
        /// This repository starts empty; a test adds the override privilege when it needs it.
        /// </summary>
        private sealed class InMemoryPrivilegesRepository : ServicesInMemoryRepository<ShopFloorPrivileges>, IShopFloorPrivilegesRepository
        {
        }
    }
}
