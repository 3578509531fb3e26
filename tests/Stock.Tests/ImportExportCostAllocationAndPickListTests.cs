using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.AccessControl.Client.Proxies;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services;
using Eldatix.TorvaNia.Stock.Services.Administration;
using Eldatix.TorvaNia.Stock.Services.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Services.Administration.Validation;
using Eldatix.TorvaNia.Stock.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;
using Newtonsoft.Json;
using TorvaNia.Services.Tests;
using Xunit;

using static Stock.Tests.ImportExportRows;

namespace Stock.Tests
{
    /// <summary>
    /// Export and import of cost-allocation sets, steps, values, thumbnails, hierarchies and restrictions and of pick
    /// lists with their relations, through the program's import/export services and their validation, with a file
    /// written and read in the test.
    /// </summary>
    public class ImportExportCostAllocationAndPickListTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from these fixture
        /// repositories.
        /// </summary>
        private readonly ObjectCopier _copier = new ObjectCopier();
        private readonly CostAllocationSet _set = new CostAllocationSet { Id = "S1", InternalId = 1, ExternalId = "SET", Name = "Production" };
        private readonly Sets _sets;
        private readonly LevelTypes _levelTypes;
        private readonly Levels _levels;
        private readonly Definitions _definitions;

        /// <summary>
        /// Order matters: Level looks up _levelTypes and Definition looks up _levels, so each store
        /// must exist before the next.
        /// </summary>
        public ImportExportCostAllocationAndPickListTests()
        {
            _sets = new Sets(_set);
            // TF is the only fixed type; the step-type export must leave it out.
            _levelTypes = new LevelTypes(
                new CostAllocationLevelType { Id = "T1", InternalId = 1, Name = "Plant" },
                new CostAllocationLevelType { Id = "T2", InternalId = 2, Name = "Line" },
                new CostAllocationLevelType { Id = "T3", InternalId = 3, Name = "Note" },
                new CostAllocationLevelType { Id = "T4", InternalId = 4, Name = "Cell" },
                new CostAllocationLevelType { Id = "TF", InternalId = 5, Name = "Project", IsFixed = true });
            // Steps get InternalId 10 + order (11, 12, 13); only order 1 is physical. L3 holds
            // free text, not values.
            _levels = new Levels(Level("L1", "T1", 1, CostAllocationValueType.Hierarchy), Level("L2", "T2", 2, CostAllocationValueType.Hierarchy),
                Level("L3", "T3", 3, CostAllocationValueType.Text));
            // Values get InternalId 20 + the digits after the first character, e.g. D2 is 22. P1
            // sits on L1; A and B sit on L2.
            _definitions = new Definitions(Definition("D1", "P1", "L1"), Definition("D2", "A", "L2"), Definition("D3", "B", "L2"));
        }

        [Fact]
        public void CostAllocationSetsExportAndImportUnderANewIdAfterTheirNameAndExternalIdAreChecked()
        {
            var service = new ImportExportCostAllocationSetService(new CostAllocationSetService(_sets, null, null, _copier), _copier, new NoUnitOfWork());
            var validation = (IManyEntitiesValidationService<ImportExportCostAllocationSet>)new AdministrationCostAllocationSetValidationService(
                _sets, new InMemoryDeviceRepository(), null, StockEventSource.AdministrationLog);

            var row = ThroughFile(service.Get()).Single();
            Assert.Equal(("S1", "SET", "Production"), (row.Id, row.ExternalId, row.Name));

            // Without an id the row imports as a new set.
            row.Id = null;
            var imported = service.SetupInstance(Imported(row, new ImportExportCostAllocationSetConfiguration(null), "ExternalId", "Name"));
            var other = new ImportExportCostAllocationSet { ExternalId = "SET 2", Name = "Maintenance" };
            using (new Principal(1))
            {
                // The name still equals the stored "Production".
                Assert.Equal("CASetNameNotUnique", Key(validation.ValidateBeforeAddMany(new[] { imported })[imported]));
                // "SET 2", with a space, is refused as an external id; "SET-2" below is accepted.
                Assert.Equal("CASetInvalidExternalId", Key(validation.ValidateBeforeAddMany(new[] { other })[other]));
                imported.ExternalId = "SET-2";
                imported.Name = "Maintenance";
                Assert.Null(Key(validation.ValidateBeforeAddMany(new[] { imported })[imported]));
            }

            service.Add(imported);

            var added = _sets.Items.Single(x => x.ExternalId == "SET-2");
            Assert.IsType<CostAllocationSet>(added);
            // The service gives the imported set a fresh id, since the row had none.
            Assert.False(string.IsNullOrEmpty(added.Id));
        }

        [Fact]
        public void CostAllocationStepTypesExportWithoutTheFixedOnesAndImportWithAUniqueName()
        {
            var service = new ImportExportCostAllocationLevelTypeService(new CostAllocationLevelTypeService(_levelTypes, _copier), _copier, new NoUnitOfWork());
            var validation = (IManyEntitiesValidationService<ImportExportCostAllocationLevelType>)new AdministrationCostAllocationLevelTypeValidationService(
                _levelTypes, _levels, StockEventSource.AdministrationLog);

            var rows = ThroughFile(service.Get());
            // Fixed type "Project" is missing; the names are sorted because the export order is
            // not asserted.
            Assert.Equal(new[] { "Cell", "Line", "Note", "Plant" }, rows.Select(x => x.Name).OrderBy(x => x));

            var row = rows.Single(x => x.Name == "Cell");
            row.Id = null;
            var imported = service.SetupInstance(Imported(row, new ImportExportCostAllocationLevelTypeConfiguration(null), "Name"));
            using (new Principal(1))
            {
                // "Cell" is already stored as T4.
                Assert.Equal("HasNonUniqueName", Key(validation.ValidateBeforeAddMany(new[] { imported })[imported]));
                imported.Name = "Machine";
                Assert.Null(Key(validation.ValidateBeforeAddMany(new[] { imported })[imported]));
            }

            service.Add(imported);

            var added = _levelTypes.Items.Single(x => x.Name == "Machine");
            // An imported step type is not fixed.
            Assert.False(added.IsFixed);
            Assert.False(string.IsNullOrEmpty(added.Id));
        }

        [Fact]
        public void CostAllocationStepsExportWithTypeNameAndSetAndImportBackToTheirIds()
        {
            var service = new ImportExportCostAllocationLevelService(
                new CostAllocationLevelService(_levels, _sets, _levelTypes, null, null, _copier, null),
                new CostAllocationLevelTypeIdStore(_levelTypes, _sets), _copier, new NoUnitOfWork());
            var validation = new ImportExportCostAllocationLevelValidationService(_levels, _levelTypes, _sets, _definitions, StockEventSource.AdministrationLog);

            // L2 exports its type by name, its set by external id, and order 2.
            var row = ThroughFile(service.Get()).Single(x => x.Id == "L2");
            Assert.Equal(("Line", "SET", 2), (row.LevelTypeName, row.SetExternalId, row.Order));

            // The row comes back as a new step of another type, named by the type and the set only.
            row.Id = row.LevelTypeId = row.SetId = null;
            // Without an order the new step gets the next one, 4, after the stored 1 to 3.
            row.Order = null;
            row.LevelTypeName = "Cell";
            var columns = new[] { "LevelTypeName", "SetExternalId", "Type", "IsRequired", "IsValidated" };
            var unknownSet = service.SetupInstance(Imported(new ImportExportCostAllocationLevel { LevelTypeName = "Cell", SetExternalId = "NOSET" },
                new ImportExportCostAllocationLevelConfiguration(null), columns));
            var imported = service.SetupInstance(Imported(row, new ImportExportCostAllocationLevelConfiguration(null), columns));
            // SetupInstance turns the names into ids: "Cell" is T4 and "SET" is S1.
            Assert.Equal(("T4", "S1"), (imported.LevelTypeId, imported.SetId));

            using (new Principal(1))
            {
                var results = validation.ValidateBeforeAddMany(new[] { unknownSet, imported });
                Assert.Equal("CostAllocationLevelSetMustBeDefined", Key(results[unknownSet]));
                Assert.Null(Key(results[imported]));
            }

            service.Add(imported);

            var added = _levels.Items.Single(x => x.LevelTypeId == "T4");
            Assert.IsType<CostAllocationLevel>(added);
            // Order 4 follows 1 to 3. T4 has InternalId 4 and the set has 1. Only order 1 is
            // physical.
            Assert.Equal((4, 4, 1, false), (added.Order, added.LevelTypeInternalId, added.SetInternalId, added.IsPhysical));
        }

        [Fact]
        public void CostAllocationValuesExportWithStepAndSetAndImportBackToTheStepIdsButMayNotMoveToAnotherStep()
        {
            var service = new ImportExportCostAllocationDefinitionService(new CostAllocationDefinitionService(_definitions, null, _copier),
                new CostAllocationLevelIdStore(_levels), _copier, new NoUnitOfWork());
            var validation = new ImportExportCostAllocationDefinitionValidationService(_definitions, _levels, StockEventSource.AdministrationLog);
            var columns = new[] { "LevelTypeName", "SetExternalId", "Value", "IsActive" };

            var row = ThroughFile(service.Get()).Single(x => x.Id == "D2");
            Assert.Equal(("Line", "SET", "A"), (row.LevelTypeName, row.SetExternalId, row.Value));

            // The stored value moved to the step "Plant" is refused; kept on its step it passes.
            row.LevelTypeName = "Plant";
            var moved = service.SetupInstance(Imported(row, new ImportExportCostAllocationDefinitionConfiguration(null), columns));
            // "Plant" resolves to step L1, whose InternalId is 11 (10 + order 1).
            Assert.Equal(("L1", 11), (moved.LevelId, moved.InternalLevelId));
            using (new Principal(1))
            {
                // The stored D2 sits on L2, so the update may not move it to L1.
                Assert.Equal("CostAllocationDefinitionLevelIdCannotBeChanged", Key(validation.ValidateBeforeUpdate("D2", moved)));
                moved.LevelTypeName = "Line";
                // The name and the id both go back to L2; this update passes.
                moved.LevelId = "L2";
                Assert.Null(Key(validation.ValidateBeforeUpdate("D2", moved)));
            }

            var added = service.SetupInstance(Imported(new ImportExportCostAllocationDefinition { LevelTypeName = "Line", SetExternalId = "SET", Value = "C", IsActive = true },
                new ImportExportCostAllocationDefinitionConfiguration(null), columns));
            using (new Principal(1))
            {
                Assert.Null(Key(validation.ValidateBeforeAdd(added)));
            }

            service.Add(added);

            var stored = _definitions.Items.Single(x => x.Value == "C");
            Assert.IsType<CostAllocationDefinition>(stored);
            // "Line" resolves to L2 with InternalId 12.
            Assert.Equal(("L2", 12), (stored.LevelId, stored.InternalLevelId));
        }

        [Fact]
        public void ThumbnailsOfValuesAndStepsExportWithTheirNamesAndImportOntoTheNamedEntity()
        {
            // TH3 belongs to an item; neither export picks it up, so each export below has exactly
            // one row.
            var thumbnails = new Thumbnails(
                new EntityThumbnail { Id = "TH1", EntityId = "D2", EntityType = "CostAllocationDefinition", MimeType = "image/png", Content = new byte[] { 1 } },
                new EntityThumbnail { Id = "TH2", EntityId = "L1", EntityType = "CostAllocationLevel", MimeType = "image/png", Content = new byte[] { 2 } },
                new EntityThumbnail { Id = "TH3", EntityId = "I1", EntityType = "Item", MimeType = "image/png", Content = new byte[] { 3 } });
            var definitionThumbnails = new ImportExportCostAllocationDefinitionThumbnailService(new EntityThumbnailService(thumbnails, _copier),
                new CostAllocationDefinitionIdStore(_definitions), _copier, new NoUnitOfWork());
            var levelThumbnails = new ImportExportCostAllocationLevelThumbnailService(new EntityThumbnailService(thumbnails, _copier),
                new CostAllocationLevelIdStore(_levels), _copier, new NoUnitOfWork());
            var definitionValidation = new ImportExportCostAllocationDefinitionThumbnailValidationService(thumbnails, StockEventSource.AdministrationLog);
            var levelValidation = new ImportExportCostAllocationLevelThumbnailValidationService(thumbnails, StockEventSource.AdministrationLog);

            var definitionRow = ThroughFile(definitionThumbnails.Get()).Single();
            var levelRow = ThroughFile(levelThumbnails.Get()).Single();
            // A value thumbnail carries the value, its step type and its set; a step thumbnail
            // carries only the step type and set.
            Assert.Equal(("A", "Line", "SET"), (definitionRow.DefinitionValue, definitionRow.LevelTypeName, definitionRow.SetExternalId));
            Assert.Equal(("Plant", "SET"), (levelRow.LevelTypeName, levelRow.SetExternalId));

            // Each comes back for another value or step, named by its names only; an unknown value finds no entity.
            var definitionColumns = new[] { "LevelTypeName", "DefinitionValue", "Content", "SetExternalId" };
            definitionRow.Id = levelRow.Id = null;
            // With ids and entity fields cleared, only the names can find the target: value B on
            // Line is D3, and step Line is L2.
            definitionRow.EntityId = levelRow.EntityId = definitionRow.EntityType = levelRow.EntityType = null;
            definitionRow.DefinitionValue = "B";
            levelRow.LevelTypeName = "Line";
            // Line has no value "Z".
            var unknownRow = new ImportExportCostAllocationDefinitionThumbnail { LevelTypeName = "Line", DefinitionValue = "Z", SetExternalId = "SET", Content = new byte[] { 4 } };
            var unknown = definitionThumbnails.SetupInstance(Imported(unknownRow, new ImportExportCostAllocationDefinitionThumbnailConfiguration(null), definitionColumns));
            var importedDefinition = definitionThumbnails.SetupInstance(Imported(definitionRow, new ImportExportCostAllocationDefinitionThumbnailConfiguration(null), definitionColumns));
            var importedLevel = levelThumbnails.SetupInstance(Imported(levelRow, new ImportExportCostAllocationLevelThumbnailConfiguration(null), "LevelTypeName", "Content", "SetExternalId"));
            using (new Principal(1))
            {
                Assert.Equal("MissingEntityId", Key(definitionValidation.ValidateBeforeAdd(unknown)));
                Assert.Null(Key(definitionValidation.ValidateBeforeAdd(importedDefinition)));
                Assert.Null(Key(levelValidation.ValidateBeforeAdd(importedLevel)));
            }

            definitionThumbnails.Add(importedDefinition);
            levelThumbnails.Add(importedLevel);

            // The first content byte shows which thumbnail moved where: TH1's 1 went to D3 and
            // TH2's 2 to L2.
            Assert.Equal(new[] { ("CostAllocationDefinition", 1), ("CostAllocationLevel", 2) },
                thumbnails.Items.Where(x => x.EntityId == "D3" || x.EntityId == "L2").Select(x => (x.EntityType, (int)x.Content[0])).OrderBy(x => x.Item2));
        }

        [Fact]
        public void CostAllocationHierarchyRowsFromAFileAreCheckedStepByStepImportedAsInstancesAndExportedBack()
        {
            var instances = new Instances(_definitions);
            var store = new CostAllocationHierarchyStore(_levels);
            // The instance service gets empty relation stores; hierarchy rows create instances
            // only.
            var service = new ImportExportCostAllocationHierarchyService(InstanceService(instances, new UserRelations(), new GroupRelations(), new ItemRelations()),
                _sets, _definitions, store, new NoMaterialization());
            var validation = new ImportExportCostAllocationHierarchyValidationService(_definitions, _sets, instances, store, StockEventSource.AdministrationLog);

            // Row 1 names P1 then A. Row 2 names a step-2 value Z that Line lacks. Row 3 leaves
            // out the first step.
            var rows = ThroughFile(new[]
            {
                new ImportExportCostAllocationHierarchy { SetExternalId = "SET", CAHierarchy = "P1", CAHierarchy2 = "A" },
                new ImportExportCostAllocationHierarchy { SetExternalId = "SET", CAHierarchy = "P1", CAHierarchy2 = "Z" },
                new ImportExportCostAllocationHierarchy { SetExternalId = "SET", CAHierarchy2 = "A" },
            }).Select(x => service.SetupInstance(Imported(x, new ImportExportCostAllocationHierarchyConfiguration(null), "SetExternalId", "CAHierarchy", "CAHierarchy2"))).ToArray();

            using (new Principal(1))
            {
                var results = validation.ValidateBeforeAddMany(rows);
                Assert.Equal(new[] { null, "CAValuesMissing", "IncompleteCAHierarchyList" }, rows.Select(x => Key(results[x])));
            }

            // Only the valid row is added: one root instance for P1 and one child for A.
            service.Add(rows[0]);

            var root = instances.Items.Single(x => x.ParentId == null);
            Assert.Equal("D1", root.DefinitionId);
            Assert.Equal("D2", instances.Items.Single(x => x.ParentId == root.Id).DefinitionId);

            // The stored tree exports back as a single row naming both steps.
            var exported = service.GetMany().Single();
            Assert.Equal(("SET", "P1", "A"), (exported.SetExternalId, exported.CAHierarchy, exported.CAHierarchy2));
        }

        [Fact]
        public void UserRestrictionsImportTheUserLoginAsItsIdOnTheNamedInstance()
        {
            var (instances, leaf) = Tree();
            var relations = new UserRelations();
            // The stored user name carries the customer prefix; the row names the login "jdoe"
            // alone.
            var client = new AccessControlFromMemory { Users = new[] { new UserProxy { Id = "U1", Name = "ACME\\jdoe", CustomerShortName = "ACME" } } };
            var store = new CostAllocationHierarchyStore(_levels);
            var service = new ImportExportCostAllocationUserRestrictionService(InstanceService(instances, relations, new GroupRelations(), new ItemRelations()),
                _sets, _definitions, store, new AccessControlUserIdStore(client), new NoMaterialization());
            var validation = new ImportExportCostAllocationUserRestrictionValidationService(_sets, instances, new AccessControlUserIdStore(client), store, StockEventSource.AdministrationLog);

            // Row 2 differs from row 1 only in the user. Row 3 differs only in the step-2 value B,
            // which has no instance under P1.
            var rows = ThroughFile(new[]
            {
                new ImportExportCostAllocationUserRestriction { SetExternalId = "SET", CAHierarchy = "P1", CAHierarchy2 = "A", UserId = "jdoe" },
                new ImportExportCostAllocationUserRestriction { SetExternalId = "SET", CAHierarchy = "P1", CAHierarchy2 = "A", UserId = "nobody" },
                new ImportExportCostAllocationUserRestriction { SetExternalId = "SET", CAHierarchy = "P1", CAHierarchy2 = "B", UserId = "jdoe" },
            }).Select(x => service.SetupInstance(Imported(x, new ImportExportCostAllocationUserRestrictionConfiguration(null), "SetExternalId", "UserId", "CAHierarchy", "CAHierarchy2"))).ToArray();

            using (new Principal(1))
            {
                var results = validation.ValidateBeforeAddMany(rows);
                Assert.Equal(new[] { null, "CAValueNotExistsForStep", "CAValuesMissing" }, rows.Select(x => Key(results[x])));
            }

            service.Add(rows[0]);

            var relation = relations.Items.Single();
            // The relation points at the leaf instance. Its InternalId comes from Instances.Add.
            Assert.Equal(("U1", leaf.Id, leaf.InternalId), (relation.UserId, relation.CostAllocationInstanceId, relation.CostAllocationInstanceInternalId));
        }

        [Fact]
        public void RestrictionRowsDeletingAnIdTheFileDidNotSetUpAreRefusedAsNotFound()
        {
            var (instances, _) = Tree();
            var client = new AccessControlFromMemory { Users = new[] { new UserProxy { Id = "U1", Name = "ACME\\jdoe", CustomerShortName = "ACME" } } };
            var validation = new ImportExportCostAllocationUserRestrictionValidationService(_sets, instances, new AccessControlUserIdStore(client),
                new CostAllocationHierarchyStore(_levels), StockEventSource.AdministrationLog);

            using (new Principal(1))
            {
                // R9 exists in no store, so deleting it is refused.
                Assert.Equal("NotFound", Key(validation.ValidateBeforeDelete("R9")));
            }
        }

        [Fact]
        public void GroupRestrictionsImportTheGroupNameAsItsIdOnTheNamedInstance()
        {
            var (instances, leaf) = Tree();
            var relations = new GroupRelations();
            // Groups are matched by name: "Workers" is G1.
            var client = new AccessControlFromMemory { Groups = new[] { new UserGroupProxy { Id = "G1", Name = "Workers" } } };
            var store = new CostAllocationHierarchyStore(_levels);
            var service = new ImportExportCostAllocationGroupRestrictionService(InstanceService(instances, new UserRelations(), relations, new ItemRelations()),
                _sets, _definitions, store, new AccessControlUserGroupIdStore(client), new NoMaterialization());
            var validation = new ImportExportCostAllocationGroupRestrictionValidationService(_sets, instances, store, new AccessControlUserGroupIdStore(client), StockEventSource.AdministrationLog);

            var rows = ThroughFile(new[]
            {
                new ImportExportCostAllocationGroupRestriction { SetExternalId = "SET", CAHierarchy = "P1", CAHierarchy2 = "A", GroupId = "Workers" },
                new ImportExportCostAllocationGroupRestriction { SetExternalId = "SET", CAHierarchy = "P1", CAHierarchy2 = "A", GroupId = "Nobody" },
            }).Select(x => service.SetupInstance(Imported(x, new ImportExportCostAllocationGroupRestrictionConfiguration(null), "SetExternalId", "GroupId", "CAHierarchy", "CAHierarchy2"))).ToArray();

            using (new Principal(1))
            {
                var results = validation.ValidateBeforeAddMany(rows);
                Assert.Equal(new[] { null, "NotExistingUserGroup" }, rows.Select(x => Key(results[x])));
            }

            service.Add(rows[0]);

            var relation = relations.Items.Single();
            Assert.Equal(("G1", leaf.Id), (relation.UserGroupId, relation.CostAllocationInstanceId));
        }

        [Fact]
        public void ItemRestrictionsImportTheItemCodeAsItsIdOnTheNamedInstance()
        {
            var (instances, leaf) = Tree();
            var relations = new ItemRelations();
            // Items are matched by external id: "PUMP" is I1 with InternalId 7.
            var items = new InMemoryItemRepository(new Item { Id = "I1", InternalId = 7, ExternalId = "PUMP" });
            var store = new CostAllocationHierarchyStore(_levels);
            // This test passes the item store explicitly; the other instance services get an empty
            // one.
            var service = new ImportExportCostAllocationItemRestrictionService(InstanceService(instances, new UserRelations(), new GroupRelations(), relations, items),
                _sets, _definitions, store, new ItemIdStore(items), new NoMaterialization());
            var validation = new ImportExportCostAllocationItemRestrictionValidationService(_sets, instances, new ItemIdStore(items), store, StockEventSource.AdministrationLog);

            var rows = ThroughFile(new[]
            {
                new ImportExportCostAllocationItemRestriction { SetExternalId = "SET", CAHierarchy = "P1", CAHierarchy2 = "A", ItemId = "PUMP" },
                new ImportExportCostAllocationItemRestriction { SetExternalId = "SET", CAHierarchy = "P1", CAHierarchy2 = "A", ItemId = "SEAL" },
            }).Select(x => service.SetupInstance(Imported(x, new ImportExportCostAllocationItemRestrictionConfiguration(null), "SetExternalId", "ItemId", "CAHierarchy", "CAHierarchy2"))).ToArray();

            using (new Principal(1))
            {
                var results = validation.ValidateBeforeAddMany(rows);
                Assert.Equal(new[] { null, "NonExistentItem" }, rows.Select(x => Key(results[x])));
            }

            service.Add(rows[0]);

            var relation = relations.Items.Single();
            Assert.Equal(("I1", 7, leaf.Id), (relation.ItemId, relation.ItemInternalId, relation.CostAllocationInstanceId));
        }

        [Fact]
        public void PickListsExportInTheConfiguredTimeZoneAndImportActiveTillTheEndOfTheDay()
        {
            var pickLists = StoredPickLists();
            var devices = new InMemoryDeviceRepository(new Device { Id = "D1", InternalId = 3, Name = "Crib 1" });
            // Per the asserts, this zone puts times two hours ahead of UTC and knows no daylight
            // saving.
            var service = new ImportExportPickListService(new PickListService(pickLists, new PickListItems(), _copier), _copier, new DeviceIdStore(devices), new TimeZoneSetting("Plus2"));
            var validation = new PickListValidationService(pickLists, _levels, devices, _definitions, StockEventSource.AdministrationLog);

            var rows = ThroughFile(service.Get());
            var row = rows.Single(x => x.ExternalId == "PL-1");
            // The stored 10:00 UTC target comes out as 12:00 local.
            Assert.Equal(("D1", new DateTime(2026, 3, 1, 12, 0, 0)), (row.DeviceId, row.TargetDate.Value.DateTime));
            // A list on a device the store does not know is exported without it.
            Assert.Null(rows.Single(x => x.ExternalId == "PL-2").DeviceId);

            row.Id = null;
            // Midnight UTC on 5 March; the import stretches it to the end of that day.
            row.ActiveTillDate = new DateTimeOffset(2026, 3, 5, 0, 0, 0, TimeSpan.Zero);
            var imported = service.SetupInstance(Imported(row, new ImportExportPickListConfiguration(null), "ExternalId", "Name", "DeviceId", "TargetDate", "ActiveTillDate"));
            using (new Principal(1))
            {
                // "PL-1" is already stored.
                Assert.Equal("ExternalPickListIdMustBeUnique", Key(validation.ValidateBeforeAdd(imported)));
                imported.ExternalId = "PL-3";
                imported.DeviceId = "D9";
                Assert.Equal("SpecifiedDeviceDoesNotExist", Key(validation.ValidateBeforeAdd(imported)));
                imported.DeviceId = "D1";
                Assert.Null(Key(validation.ValidateBeforeAdd(imported)));
            }

            service.Add(imported);

            var added = pickLists.Items.Single(x => x.ExternalId == "PL-3");
            Assert.IsType<PickList>(added);
            Assert.Equal((new DateTime(2026, 3, 1, 12, 0, 0), TimeSpan.FromHours(2)), (added.TargetDate.Value.DateTime, added.TargetDate.Value.Offset));
            // The active-till date becomes 23:59:59 on 5 March at the +2 offset, not midnight UTC.
            Assert.Equal((new DateTime(2026, 3, 5, 23, 59, 59), TimeSpan.FromHours(2)), (added.ActiveTillDate.Value.DateTime, added.ActiveTillDate.Value.Offset));
        }

        [Fact]
        public void PickListCostAllocationsExportStepSetAndValueNamesAndImportThemAsIdsOfOneSetPerList()
        {
            // A second set exists, so a row can name one that is real but not the list's.
            _sets.Items.Add(new CostAllocationSet { Id = "S2", InternalId = 2, ExternalId = "SET2", Name = "Maintenance" });
            var pickLists = StoredPickLists();
            var relations = new PickListCostAllocations(
                new PickListCARelation { Id = "R1", PickListId = "PL1", CALevelId = "L2", CADefinitionId = "D2", Order = 2 },
                new PickListCARelation { Id = "R2", PickListId = "PL1", CALevelId = "L3", Value = "Shift 1", Order = 3 },
                new PickListCARelation { Id = "R0", PickListId = "PL1", CALevelId = "L1", CADefinitionId = "D1", Order = 1 });
            var service = new ImportExportPickListCARelationService(new PickListCARelationService(relations, _copier), new CostAllocationLevelIdStore(_levels),
                new CostAllocationDefinitionIdStore(_definitions), new PickListIdStore(pickLists), _copier);
            var validation = new ImportExportPickListCARelationValidationService(relations, pickLists, _levels, _definitions, _sets,
                new CostAllocationSetIdStore(_sets), StockEventSource.AdministrationLog);

            var rows = ThroughFile(service.Get());
            Assert.Equal(new[] { ("PL-1", "Plant", "SET", "P1"), ("PL-1", "Line", "SET", "A"), ("PL-1", "Note", "SET", "Shift 1") },
                rows.Select(x => (x.PickListId, x.CostAllocationStep, x.CostAllocationSetExternalId, x.Value)));

            // The value and the text rows come back for the second list; a set that does not exist, or a second set on
            // the same list, is refused.
            ImportExportPickListCARelation Setup(ImportExportPickListCARelation row, string value, string set = "SET")
            {
                // With ids cleared, names alone decide: "PL-2" resolves to PL2.
                row.Id = row.CALevelId = row.CADefinitionId = null;
                row.PickListId = "PL-2";
                row.Value = value;
                row.CostAllocationSetExternalId = set;
                return service.SetupInstance(Imported(row, new ImportExportPickListCARelationConfiguration(null),
                    "PickListId", "Order", "CostAllocationStep", "CostAllocationSetExternalId", "Value"));
            }

            var line = Setup(rows[1], "B");
            var note = Setup(rows[2], "Shift 2");
            var missing = Setup(new ImportExportPickListCARelation { CostAllocationStep = "Line", Order = 2 }, "A", "NOSET");
            var otherSet = Setup(new ImportExportPickListCARelation { CostAllocationStep = "Line", Order = 2 }, "A", "SET2");
            // "Line" with value B resolves to D3 and the text value is dropped. The text step L3
            // below keeps its text and has no value id.
            Assert.Equal(("PL2", "L2", "D3", null), (line.PickListId, line.CALevelId, line.CADefinitionId, line.Value));
            Assert.Equal(("L3", null, "Shift 2"), (note.CALevelId, note.CADefinitionId, note.Value));
            using (new Principal(1))
            {
                Assert.Null(Key(validation.ValidateBeforeAdd(line)));
                Assert.Null(Key(validation.ValidateBeforeAdd(note)));
                Assert.Equal("CASetNotExist", Key(validation.ValidateBeforeAdd(missing)));
                Assert.Equal("CASetNotUniqueWithinEntity", Key(validation.ValidateBeforeAdd(otherSet)));
            }

            service.Add(line);
            service.Add(note);

            Assert.Equal(new[] { ("L2", "D3", (string)null), ("L3", null, "Shift 2") },
                relations.Items.Where(x => x.PickListId == "PL2").OrderBy(x => x.Order).Select(x => (x.CALevelId, x.CADefinitionId, x.Value)));
        }

        [Fact]
        public void PickListItemsExportWithItemAndListCodesAndImportBackToTheirIds()
        {
            var pickLists = StoredPickLists();
            var items = new InMemoryItemRepository(new Item { Id = "I1", InternalId = 11, ExternalId = "PUMP" }, new Item { Id = "I2", InternalId = 12, ExternalId = "SEAL" });
            var relations = new PickListItems(new PickListItemRelation { Id = "R1", PickListId = "PL1", ItemId = "I1", QuantityForPick = 3 });
            var service = new ImportExportPickListItemRelationService(new PickListItemRelationService(relations, _copier), new ItemIdStore(items), new PickListIdStore(pickLists), _copier);
            var validation = new PickListItemRelationValidationService(relations, pickLists, items, StockEventSource.AdministrationLog);

            var row = ThroughFile(service.Get()).Single();
            Assert.Equal(("PUMP", "PL-1", 3), (row.ItemExternalId, row.PickListId, row.QuantityForPick));

            ImportExportPickListItemRelation Setup(string item)
            {
                // Only the three named columns are copied, so no stored id leaks into the import.
                var copy = new ImportExportPickListItemRelation { PickListId = "PL-2", ItemExternalId = item, QuantityForPick = row.QuantityForPick };
                return service.SetupInstance(Imported(copy, new ImportExportPickListItemRelationConfiguration(null), "PickListId", "ItemExternalId", "QuantityForPick"));
            }

            var imported = Setup("SEAL");
            var unknown = Setup("GASKET");
            // "PL-2" resolves to PL2 and "SEAL" to I2.
            Assert.Equal(("PL2", "I2"), (imported.PickListId, imported.ItemId));
            using (new Principal(1))
            {
                Assert.Equal("ItemDoesNotExist", Key(validation.ValidateBeforeAdd(unknown)));
                Assert.Null(Key(validation.ValidateBeforeAdd(imported)));
            }

            service.Add(imported);

            var added = relations.Items.Single(x => x.PickListId == "PL2");
            Assert.Equal(("I2", 3), (added.ItemId, added.QuantityForPick));
        }

        [Fact]
        public void PickListUsersExportWithTheirLoginAndImportBackToTheirIds()
        {
            var pickLists = StoredPickLists();
            var client = new AccessControlFromMemory
            {
                Users = new[] { new UserProxy { Id = "U1", Name = "ACME\\jdoe", CustomerShortName = "ACME" }, new UserProxy { Id = "U2", Name = "ACME\\mary", CustomerShortName = "ACME" } }
            };
            var relations = new PickListUsers(new PickListUserRelation { Id = "R1", PickListId = "PL1", UserId = "U1" });
            var service = new ImportExportPickListUserRelationService(new PickListUserRelationService(relations, _copier), new AccessControlUserIdStore(client),
                new PickListIdStore(pickLists), _copier);
            var validation = new PickListUserRelationValidationService(relations, pickLists, new AccessControlUserIdStore(client), StockEventSource.AdministrationLog);

            var row = ThroughFile(service.Get()).Single();
            // The login is exported without the customer prefix of "ACME\\jdoe".
            Assert.Equal(("jdoe", "PL-1"), (row.ImportExportUserName, row.PickListId));

            ImportExportPickListUserRelation Setup(string user) => service.SetupInstance(Imported(new ImportExportPickListUserRelation { PickListId = "PL-2", ImportExportUserName = user },
                new ImportExportPickListUserRelationConfiguration(null), "PickListId", "ImportExportUserName"));

            var imported = Setup("mary");
            var unknown = Setup("nobody");
            // "mary" resolves to U2.
            Assert.Equal(("PL2", "U2"), (imported.PickListId, imported.UserId));
            using (new Principal(1))
            {
                Assert.Equal("PickListUserCannotBeFound", Key(validation.ValidateBeforeAdd(unknown)));
                Assert.Null(Key(validation.ValidateBeforeAdd(imported)));
            }

            service.Add(imported);

            Assert.Equal("U2", relations.Items.Single(x => x.PickListId == "PL2").UserId);
        }

        [Fact]
        public void PickListUserGroupsExportWithTheirNameAndImportBackToTheirIds()
        {
            var pickLists = StoredPickLists();
            var client = new AccessControlFromMemory { Groups = new[] { new UserGroupProxy { Id = "G1", Name = "Workers" }, new UserGroupProxy { Id = "G2", Name = "Drivers" } } };
            var relations = new PickListUserGroups(new PickListUserGroupRelation { Id = "R1", PickListId = "PL1", UserGroupId = "G1" });
            var service = new ImportExportPickListUserGroupRelationService(new PickListUserGroupRelationService(relations, _copier), new AccessControlUserGroupIdStore(client),
                new PickListIdStore(pickLists), _copier);
            var validation = new PickListUserGroupRelationValidationService(relations, pickLists, new AccessControlUserGroupIdStore(client), StockEventSource.AdministrationLog);

            var row = ThroughFile(service.Get()).Single();
            Assert.Equal(("Workers", "PL-1"), (row.UserGroupName, row.PickListId));

            ImportExportPickListUserGroupRelation Setup(string group) => service.SetupInstance(Imported(new ImportExportPickListUserGroupRelation { PickListId = "PL-2", UserGroupName = group },
                new ImportExportPickListUserGroupRelationConfiguration(null), "PickListId", "UserGroupName"));

            var imported = Setup("Drivers");
            var unknown = Setup("Nobody");
            // "Drivers" resolves to G2.
            Assert.Equal(("PL2", "G2"), (imported.PickListId, imported.UserGroupId));
            using (new Principal(1))
            {
                Assert.Equal("PickListUserGroupCannotBeFound", Key(validation.ValidateBeforeAdd(unknown)));
                Assert.Null(Key(validation.ValidateBeforeAdd(imported)));
            }

            service.Add(imported);

            Assert.Equal("G2", relations.Items.Single(x => x.PickListId == "PL2").UserGroupId);
        }

        /// <summary>
        /// PL2 sits on D9, which no device store in these tests knows.
        /// </summary>
        private static PickLists StoredPickLists() => new PickLists(
            new PickList
            {
                Id = "PL1", ExternalId = "PL-1", Name = "Morning", DeviceId = "D1",
                TargetDate = new DateTimeOffset(2026, 3, 1, 10, 0, 0, TimeSpan.Zero),
            },
            new PickList { Id = "PL2", ExternalId = "PL-2", Name = "Evening", DeviceId = "D9" });

        // The stored tree P1 / A of the fixture's set.
        private (Instances, CostAllocationInstance) Tree()
        {
            var instances = new Instances(_definitions);
            // InternalId is set by Add, so the leaf is built after the root is added and reads
            // root's InternalId of 100.
            var root = new CostAllocationInstance { Id = "IP1", DefinitionId = "D1" };
            ((IRepository<CostAllocationInstance>)instances).Add(root);
            var leaf = new CostAllocationInstance { Id = "IA", DefinitionId = "D2", ParentId = root.Id, InternalParentId = root.InternalId };
            ((IRepository<CostAllocationInstance>)instances).Add(leaf);
            return (instances, leaf);
        }

        /// <summary>
        /// Only the item-restriction test passes an item store; the others get an empty one.
        /// </summary>
        private AdministrationCostAllocationInstanceService InstanceService(Instances instances, UserRelations users, GroupRelations groups, ItemRelations items,
            InMemoryItemRepository itemRepository = null) =>
            new AdministrationCostAllocationInstanceService(instances, _definitions, _levels, itemRepository ?? new InMemoryItemRepository(),
                new CostAllocationDefinitionItemRelationService(items, null, null, _copier, null), new CostAllocationDefinitionUserGroupRelationService(groups, _copier, null),
                new CostAllocationDefinitionUserRelationService(users, _copier, null), _copier, null, new NoUnitOfWork());

        private CostAllocationLevel Level(string id, string typeId, int order, CostAllocationValueType type) => new CostAllocationLevel
        {
            Id = id, InternalId = 10 + order, SetId = _set.Id, SetInternalId = _set.InternalId, Set = _set, Order = order, Type = type,
            LevelTypeId = typeId, LevelType = _levelTypes.Items.Single(x => x.Id == typeId), IsPhysical = order == 1,
        };

        /// <summary>
        /// Ids must be one letter followed by digits, or int.Parse throws.
        /// </summary>
        private CostAllocationDefinition Definition(string id, string value, string levelId)
        {
            var level = _levels.Items.Single(x => x.Id == levelId);
            return new CostAllocationDefinition
            {
                Id = id, InternalId = 20 + int.Parse(id.Substring(1)), Value = value, LevelId = levelId, InternalLevelId = level.InternalId, Level = level, IsActive = true,
            };
        }




        private sealed class Sets : ServicesInMemoryRepository<CostAllocationSet>, ICostAllocationSetRepository
        {
            public Sets(params CostAllocationSet[] items) : base(items) { }
        }

        private sealed class LevelTypes : ServicesInMemoryRepository<CostAllocationLevelType>, ICostAllocationLevelTypeRepository
        {
            public LevelTypes(params CostAllocationLevelType[] items) : base(items) { }
        }

        private sealed class Levels : ServicesInMemoryRepository<CostAllocationLevel>, ICostAllocationLevelRepository
        {
            public Levels(params CostAllocationLevel[] items) : base(items) { }
        }

        private sealed class Definitions : ServicesInMemoryRepository<CostAllocationDefinition>, ICostAllocationDefinitionRepository
        {
            public Definitions(params CostAllocationDefinition[] items) : base(items) { }
        }

        private sealed class Thumbnails : ServicesInMemoryRepository<EntityThumbnail>, IEntityThumbnailRepository
        {
            public Thumbnails(params EntityThumbnail[] items) : base(items) { }
        }

        // Stands in for the database: keys, the definition reference, relation lists and the parent's children are filled on Add.
        private sealed class Instances : ServicesInMemoryRepository<CostAllocationInstance>, ICostAllocationInstanceRepository
        {
            private readonly Definitions _definitions;

            public Instances(Definitions definitions) => _definitions = definitions;

            /// <summary>
            /// An explicit interface member, so only calls through IRepository reach it. Tree casts
            /// for that reason.
            /// </summary>
            void IRepository<CostAllocationInstance>.Add(CostAllocationInstance item)
            {
                // A given id is kept; only a missing one is generated.
                item.Id = item.Id ?? GetId();
                // Count + 100 before the add: the first instance gets 100 and the next 101. The
                // numbers stay unique only while nothing is removed.
                item.InternalId = Items.Count + 100;
                // Single throws when the definition id is unknown or duplicated.
                item.Definition = _definitions.Items.Single(x => x.Id == item.DefinitionId);
                item.InternalDefintionId = item.Definition.InternalId;
                item.ItemRelations = new List<CostAllocationInstanceItemRelation>();
                item.UserRelations = new List<CostAllocationInstanceUserRelation>();
                item.UserGroupRelations = new List<CostAllocationInstanceUserGroupRelation>();
                item.Children = new List<CostAllocationInstance>();
                // The parent must be added first, or the child stays off its Children list.
                Items.SingleOrDefault(x => x.Id == item.ParentId)?.Children.Add(item);
                Items.Add(item);
            }
        }

        private sealed class UserRelations : ServicesInMemoryRepository<CostAllocationInstanceUserRelation>, ICostAllocationDefinitionUserRelationRepository
        {
        }

        private sealed class GroupRelations : ServicesInMemoryRepository<CostAllocationInstanceUserGroupRelation>, ICostAllocationDefinitionUserGroupRelationRepository
        {
        }

        private sealed class ItemRelations : ServicesInMemoryRepository<CostAllocationInstanceItemRelation>, ICostAllocationDefinitionItemRelationRepository
        {
        }

        // Materialization of cost allocations runs elsewhere; the import only pauses it.
        private sealed class NoMaterialization : IMaterializeCostAllocationsHandler, IDisposable
        {
            public void OnEntityAdded(IEntity entity) { }

            public void OnEntityUpdated(IEntity entity) { }

            public void OnEntityDeleted(string id) { }

            /// <summary>
            /// The import's pause hands back this object; its Dispose does nothing and runOnDispose
            /// is ignored.
            /// </summary>
            public IDisposable GetDisabler(bool runOnDispose = false) => this;

            public void Dispose() { }
        }

        /// <summary>
        /// The factory returns itself. Users and groups come from the arrays set by each test; any
        /// other call throws.
        /// </summary>
        private sealed class AccessControlFromMemory : IAccessControlClientFactory, IAccessControlClient
        {
            public UserProxy[] Users = new UserProxy[0];
            public UserGroupProxy[] Groups = new UserGroupProxy[0];

            public IAccessControlClient Create() => this;
            public Task<IEnumerable<UserProxy>> GetUsersAsync() => Task.FromResult<IEnumerable<UserProxy>>(Users);
            public Task<IEnumerable<UserGroupProxy>> GetUserGroupsAsync() => Task.FromResult<IEnumerable<UserGroupProxy>>(Groups);
            public Task<IEnumerable<UserProxy>> GetUsersSpecialAsync() => throw new NotSupportedException();
            public Task<CustomerMaxDeviceInfoProxy> GetCustomerMaxDeviceInfo(int customerId) => throw new NotSupportedException();
            public Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetAccessControlSettingDefaultsAsync() => throw new NotSupportedException();
            public Task<Eldatix.TorvaNia.AccessControl.Proxies.CustomerProxy> GetCustomerAsync() => throw new NotSupportedException();
        }

        private sealed class PickLists : ServicesInMemoryRepository<PickList>, IPickListRepository
        {
            public PickLists(params PickList[] items) : base(items) { }
        }

        private sealed class PickListCostAllocations : ServicesInMemoryRepository<PickListCARelation>, IPickListCARelationRepository
        {
            public PickListCostAllocations(params PickListCARelation[] items) : base(items) { }
        }

        private sealed class PickListItems : ServicesInMemoryRepository<PickListItemRelation>, IPickListItemRelationRepository
        {
            public PickListItems(params PickListItemRelation[] items) : base(items) { }
        }

        private sealed class PickListUsers : ServicesInMemoryRepository<PickListUserRelation>, IPickListUserRelationRepository
        {
            public PickListUsers(params PickListUserRelation[] items) : base(items) { }
        }

        private sealed class PickListUserGroups : ServicesInMemoryRepository<PickListUserGroupRelation>, IPickListUserGroupRelationRepository
        {
            public PickListUserGroups(params PickListUserGroupRelation[] items) : base(items) { }
        }

        // The general settings hold only the time zone here.
        private sealed class TimeZoneSetting : IGeneralSettingsService
        {
            private readonly string _zone;

            public TimeZoneSetting(string zone) => _zone = zone;

            /// <summary>
            /// Daylight saving is off, so the offset is the same every day of the year.
            /// </summary>
            public TimeZoneInfoView CurrentTimeZone() => new TimeZoneInfoView { Id = _zone, SupportDaylightSaving = false };

            public GeneralSettingGroup GetGeneralSettingGroup() => throw new NotSupportedException();

            public void UpdateGeneralSettingsGroup(GeneralSettingGroup group) => throw new NotSupportedException();

            public DayOfWeek FirstDayOfWeek() => throw new NotSupportedException();
        }
    }
}
