using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services;
using Eldatix.TorvaNia.Stock.Services.Administration;
using Newtonsoft.Json;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// Materialization of a cost-allocation set's instance tree through the administration service: the hierarchy
    /// built from a client tree, the tree views with their completeness, and the restriction modes.
    /// </summary>
    public class ServicesDCostAllocationTests
    {
        /// <summary>
        /// Client calls name the set by its ExternalId "SET". GetTreeViews and the levels' SetId
        /// use its Id "S".
        /// </summary>
        private readonly CostAllocationSet _set = new CostAllocationSet { Id = "S", ExternalId = "SET" };
        private readonly List<CostAllocationLevel> _levels = new List<CostAllocationLevel>();
        private readonly List<CostAllocationDefinition> _definitions = new List<CostAllocationDefinition>();
        private readonly InMemoryInstanceRepository _instances;
        private readonly InMemoryUserRelationRepository _userRelations = new InMemoryUserRelationRepository();
        private readonly InMemoryItemRelationRepository _itemRelations = new InMemoryItemRelationRepository();
        private readonly InMemoryUserGroupRelationRepository _userGroupRelations = new InMemoryUserGroupRelationRepository();
        private readonly AdministrationCostAllocationInstanceService _service;

        public ServicesDCostAllocationTests()
        {
            // Levels and definitions must exist before the repositories below are built. The
            // definition and level repositories get ToArray copies, so later additions would not
            // reach them.
            Level("L1", "Plant", 1);
            Level("L2", "Line", 2);
            Level("L3", "Cell", 3);
            // LT shares the step name "Line" with L2 but is a text level, so a client node with
            // step type "Line" must resolve to L2.
            Level("LT", "Line", 4, CostAllocationValueType.Text);
            // The instance repository holds the definition list itself, so it can resolve each
            // instance's Definition on Add.
            _instances = new InMemoryInstanceRepository(_definitions);
            var copier = new ObjectCopier();
            _service = new AdministrationCostAllocationInstanceService(_instances,
                new InMemoryDefinitionRepository(_definitions.ToArray()), new InMemoryLevelRepository(_levels.ToArray()),
                new InMemoryItemRepository(), new CostAllocationDefinitionItemRelationService(_itemRelations, null, null, copier, null),
                new CostAllocationDefinitionUserGroupRelationService(_userGroupRelations, copier, null),
                new CostAllocationDefinitionUserRelationService(_userRelations, copier, null), copier, null, new NoUnitOfWork());
        }

        [Fact]
        public void UpdateHierarchyCreatesTheClientTreeOnceOnHierarchyLevels()
        {
            // One plant with two lines is three nodes, so three instances are created.
            var tree = new[] { Node("Plant", "P1", Node("Line", "A"), Node("Line", "B")) };

            var created = JsonConvert.DeserializeObject<string[]>(_service.UpdateHierarchy(tree, "SET"));

            Assert.Equal(3, created.Length);
            var root = _instances.Items.Single(x => x.ParentId == null);
            Assert.Equal("D-L1-P1", root.DefinitionId);
            // The children hang on the hierarchy level's definitions, not on the text level of the same step name.
            Assert.Equal(new[] { "D-L2-A", "D-L2-B" }, _instances.Items.Where(x => x.ParentId == root.Id).Select(x => x.DefinitionId).OrderBy(x => x));
            // A second run with the same tree finds every path already stored, so it returns an
            // empty list and adds nothing.
            Assert.Empty(JsonConvert.DeserializeObject<string[]>(_service.UpdateHierarchy(tree, "SET")));
            Assert.Equal(3, _instances.Items.Count);
        }

        [Fact]
        public void TreeViewsOrderSiblingsAlphanumericallyAndRateCompleteness()
        {
            var p1 = Instance("P1", "L1", null);
            var a = Instance("Line 10", "L2", p1);
            Instance("Cell", "L3", a);
            Instance("Line 2", "L2", p1);
            Instance("P2", "L1", null);

            // Level in a view is the depth from the root, starting at 0.
            var views = _service.GetTreeViews("S").Select(x => (x.DefinitionName, x.Level, x.CompleteState)).ToArray();

            Assert.Equal(new[]
            {
                ("P1", 0, CompleteState.PartiallyIncomplete),
                ("Line 2", 1, CompleteState.Incomplete),
                ("Line 10", 1, CompleteState.Complete),
                ("Cell", 2, CompleteState.Complete),
                ("P2", 0, CompleteState.Incomplete),
            }, views);
        }

        [Fact]
        public void UpdateRestrictionsOverwriteAndRemoveUserRelations()
        {
            // Each relation goes both into the repository and onto the instance, as a loaded
            // instance would carry it.
            var p1 = Instance("P1", "L1", null);
            foreach (var user in new[] { "u1", "u2" })
            {
                var relation = new CostAllocationInstanceUserRelation { Id = "R-" + user, UserId = user, CostAllocationInstanceId = p1.Id };
                _userRelations.Items.Add(relation);
                p1.UserRelations.Add(relation);
            }

            var node = Node("Plant", "P1");
            node.Users = new[] { new ClientCostAllocationInstanceRelations { Id = "u2" }, new ClientCostAllocationInstanceRelations { Id = "u3" } };
            // Overwrite makes the stored users match the client list: u2 and u3.
            var lines = JsonConvert.DeserializeObject<string[]>(_service.UpdateRestrictions(new[] { node }, "SET", RestrictionUpdateMode.Overwrite));

            // u3 is added and u1, which the client no longer lists, goes; u2 stays as it was.
            Assert.Equal(2, lines.Length);
            Assert.Equal(new[] { "u2", "u3" }, _userRelations.Items.Select(x => x.UserId).OrderBy(x => x));
            // A new relation carries the instance's InternalId as well as its Id.
            Assert.Equal(p1.InternalId, _userRelations.Items.Single(x => x.UserId == "u3").CostAllocationInstanceInternalId);

            // The in-memory repository never updates the instance's list, so it is refreshed by
            // hand before the next call.
            p1.UserRelations = _userRelations.Items.ToList();
            node.Users = new[] { new ClientCostAllocationInstanceRelations { Id = "u3" } };
            // Remove deletes only the users the client lists. u3 goes and u2 stays.
            _service.UpdateRestrictions(new[] { node }, "SET", RestrictionUpdateMode.Remove);

            Assert.Equal("u2", _userRelations.Items.Single().UserId);
        }

        [Fact]
        public void DeleteHierarchyRemovesTheNamedLeafWithItsRelationsAndKeepsThePath()
        {
            var p1 = Instance("P1", "L1", null);
            var a = Instance("A", "L2", p1);
            var b = Instance("B", "L2", p1);
            foreach (var instance in new[] { a, b })
                _itemRelations.Items.Add(new CostAllocationInstanceItemRelation { Id = "IR-" + instance.Id, ItemId = "I1", CostAllocationInstanceId = instance.Id, CostAllocationInstanceInternalId = instance.InternalId });

            // Only A is named under P1. P1 still has B, so P1 is kept.
            var lines = JsonConvert.DeserializeObject<string[]>(_service.DeleteHierarchy(new[] { Node("Plant", "P1", Node("Line", "A")) }, "SET"));

            Assert.Equal("Instance: Value='A', StepType='Line', Status=Deleted", Assert.Single(lines));
            // The stored objects are compared as they are, in stored order.
            Assert.Equal(new[] { p1, b }, _instances.Items);
            // A's item relation is deleted with it, and B's stays.
            Assert.Equal(b.Id, Assert.Single(_itemRelations.Items).CostAllocationInstanceId);
        }

        [Fact]
        public void DeleteHierarchyRemovesTheNamedEntryWithItsStoredChildrenAndKeepsAParentWithOtherChildren()
        {
            var p1 = Instance("P1", "L1", null);
            var a = Instance("A", "L2", p1);
            Instance("Cell", "L3", a);
            var b = Instance("B", "L2", p1);

            // Deleting A also deletes Cell below it, which gives two lines.
            var lines = JsonConvert.DeserializeObject<string[]>(_service.DeleteHierarchy(new[] { Node("Plant", "P1", Node("Line", "A")) }, "SET"));

            Assert.Equal(2, lines.Length);
            Assert.Equal(new[] { p1, b }, _instances.Items);
        }

        [Fact]
        public void NewLevelsWithoutOrderInOneBatchGetConsecutiveOrders()
        {
            // The repository starts with the four fixture levels, orders 1 to 4.
            var levels = new InMemoryLevelRepository(_levels.ToArray());
            var service = new CostAllocationLevelService(levels, new InMemorySetRepository(_set), new InMemoryLevelTypeRepository(), null, null, new ObjectCopier(), null);

            service.AddMany(new[] { new CostAllocationLevel { SetId = "S" }, new CostAllocationLevel { SetId = "S" } });

            // Each level without an order gets the next one after the highest, counting within the
            // batch: 5, then 6. Skip(4) passes over the fixture levels.
            Assert.Equal(new int?[] { 5, 6 }, levels.Items.Skip(4).Select(x => x.Order));
        }

        /// <summary>
        /// Each level gets one definition per value used in the tests, with the Id
        /// "D-{level}-{value}", for example D-L2-A.
        /// </summary>
        private void Level(string id, string stepName, int order, CostAllocationValueType type = CostAllocationValueType.Hierarchy)
        {
            var level = new CostAllocationLevel { Id = id, SetId = _set.Id, Set = _set, Order = order, Type = type, LevelType = new CostAllocationLevelType { Name = stepName } };
            _levels.Add(level);
            // InternalId follows the list count, so it is unique across levels: L1 gets 1 to 7 and
            // L2 gets 8 to 14.
            foreach (var value in new[] { "P1", "P2", "A", "B", "Line 2", "Line 10", "Cell" })
                _definitions.Add(new CostAllocationDefinition { Id = $"D-{id}-{value}", InternalId = _definitions.Count + 1, Value = value, LevelId = id, Level = level });
        }

        private CostAllocationInstance Instance(string value, string levelId, CostAllocationInstance parent)
        {
            // Single throws unless the level has exactly one definition with this value.
            var definition = _definitions.Single(x => x.LevelId == levelId && x.Value == value);
            // The Id is "I-" plus the value, so values must be unique among a test's instances.
            // The cast below reaches the explicit Add that fills keys and links, because the
            // base's public Add only appends.
            var instance = new CostAllocationInstance { Id = "I-" + value, DefinitionId = definition.Id, ParentId = parent?.Id, InternalParentId = parent?.InternalId };
            ((IRepository<CostAllocationInstance>)_instances).Add(instance);
            return instance;
        }

        private static ClientCostAllocationInstance Node(string stepType, string value, params ClientCostAllocationInstance[] children) =>
            new ClientCostAllocationInstance { StepType = stepType, Value = value, Instances = children };

        // Stands in for the database: keys, the definition reference, relation lists and the parent's children are filled on Add.
        private sealed class InMemoryInstanceRepository : ServicesInMemoryRepository<CostAllocationInstance>, ICostAllocationInstanceRepository
        {
            private readonly List<CostAllocationDefinition> _definitions;

            public InMemoryInstanceRepository(List<CostAllocationDefinition> definitions) => _definitions = definitions;

            void IRepository<CostAllocationInstance>.Add(CostAllocationInstance item)
            {
                // Keys are 1-based, in insertion order.
                item.InternalId = Items.Count + 1;
                // Single throws when DefinitionId matches no definition or several.
                item.Definition = _definitions.Single(x => x.Id == item.DefinitionId);
                item.InternalDefintionId = item.Definition.InternalId;
                item.ItemRelations = new List<CostAllocationInstanceItemRelation>();
                item.UserRelations = new List<CostAllocationInstanceUserRelation>();
                item.UserGroupRelations = new List<CostAllocationInstanceUserGroupRelation>();
                item.Children = new List<CostAllocationInstance>();
                // A parent must be added before its children, or they are never linked to it.
                Items.SingleOrDefault(x => x.Id == item.ParentId)?.Children.Add(item);
                Items.Add(item);
            }
        }

        private sealed class InMemoryDefinitionRepository : ServicesInMemoryRepository<CostAllocationDefinition>, ICostAllocationDefinitionRepository
        {
            public InMemoryDefinitionRepository(params CostAllocationDefinition[] items) : base(items) { }
        }

        private sealed class InMemoryLevelRepository : ServicesInMemoryRepository<CostAllocationLevel>, ICostAllocationLevelRepository
        {
            public InMemoryLevelRepository(params CostAllocationLevel[] items) : base(items) { }
        }

        private sealed class InMemorySetRepository : ServicesInMemoryRepository<CostAllocationSet>, ICostAllocationSetRepository
        {
            public InMemorySetRepository(params CostAllocationSet[] items) : base(items) { }
        }

        private sealed class InMemoryLevelTypeRepository : ServicesInMemoryRepository<CostAllocationLevelType>, ICostAllocationLevelTypeRepository
        {
        }

        private sealed class InMemoryUserRelationRepository : ServicesInMemoryRepository<CostAllocationInstanceUserRelation>, ICostAllocationDefinitionUserRelationRepository
        {
        }

        private sealed class InMemoryItemRelationRepository : ServicesInMemoryRepository<CostAllocationInstanceItemRelation>, ICostAllocationDefinitionItemRelationRepository
        {
        }

        private sealed class InMemoryUserGroupRelationRepository : ServicesInMemoryRepository<CostAllocationInstanceUserGroupRelation>, ICostAllocationDefinitionUserGroupRelationRepository
        {
        }
    }
}
