using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.Client;
using Eldatix.TorvaNia.AccessControl.Client.Proxies;
using Eldatix.TorvaNia.Catalog.Client;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Administration.Validation;
using Eldatix.TorvaNia.Stock.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Services.Validation;
using TorvaNia.Services.Tests;
using Xunit;
using StockEntity = Eldatix.TorvaNia.Stock.Stock;

namespace Stock.Tests
{
    /// <summary>
    /// Document validation and the import's user and user-group name stores, on in-memory repositories and an
    /// access-control client that answers from memory.
    /// </summary>
    public class ServicesCTests
    {
        private sealed class InMemoryDocumentRepository : ServicesInMemoryRepository<Document>, IDocumentRepository
        {
            public InMemoryDocumentRepository(params Document[] items) : base(items) { }
        }

        private sealed class InMemoryCostAllocationDefinitionRepository : ServicesInMemoryRepository<CostAllocationDefinition>, ICostAllocationDefinitionRepository
        {
            public InMemoryCostAllocationDefinitionRepository(params CostAllocationDefinition[] items) : base(items) { }
        }

        private sealed class InMemoryCostAllocationLevelRepository : ServicesInMemoryRepository<CostAllocationLevel>, ICostAllocationLevelRepository
        {
            public InMemoryCostAllocationLevelRepository(params CostAllocationLevel[] items) : base(items) { }
        }

        private sealed class InMemoryCostAllocationInstanceRepository : ServicesInMemoryRepository<CostAllocationInstance>, ICostAllocationInstanceRepository
        {
            public InMemoryCostAllocationInstanceRepository(params CostAllocationInstance[] items) : base(items) { }
        }

        private sealed class InMemoryCostAllocationSetRepository : ServicesInMemoryRepository<CostAllocationSet>, ICostAllocationSetRepository
        {
            public InMemoryCostAllocationSetRepository(params CostAllocationSet[] items) : base(items) { }
        }

        private sealed class InMemoryStockRepository : ServicesInMemoryRepository<StockEntity>, IStockRepository { }

        private sealed class AccessControlClientFromMemory : IAccessControlClientFactory, IAccessControlClient
        {
            public UserProxy[] Users = new UserProxy[0];
            public UserGroupProxy[] Groups = new UserGroupProxy[0];

            public IAccessControlClient Create() => this;
            public Task<IEnumerable<UserProxy>> GetUsersAsync() => Task.FromResult<IEnumerable<UserProxy>>(Users);
            public Task<IEnumerable<UserGroupProxy>> GetUserGroupsAsync() => Task.FromResult<IEnumerable<UserGroupProxy>>(Groups);
            public Task<IEnumerable<UserProxy>> GetUsersSpecialAsync() => throw new System.NotSupportedException();
            public Task<CustomerMaxDeviceInfoProxy> GetCustomerMaxDeviceInfo(int customerId) => throw new System.NotSupportedException();
            public Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetAccessControlSettingDefaultsAsync() => throw new System.NotSupportedException();
            public Task<Eldatix.TorvaNia.AccessControl.Proxies.CustomerProxy> GetCustomerAsync() => throw new System.NotSupportedException();
        }

        private static string Key(EntityValidationResult result) =>
            result.IsCritical ? result.Messages.First(x => x.Status == ValidationStatus.Critical).MessageKey : null;

        [Fact]
        public void DocumentNeedsAnExistingItemOneDocumentPerTypeAndExternalDocumentsOfTypeOther()
        {
            var manual = new Document { Id = "D1", ItemId = "I1", Name = "Drawing", Path = "drawing.pdf", DocumentType = DocumentType.Drawing, ReferenceType = ReferenceType.Internal };
            var service = new DocumentValidationService(new InMemoryDocumentRepository(manual), new InMemoryItemRepository(new Item { Id = "I1" }),
                null, null, new CatalogClientFactory(), StockEventSource.AdministrationLog);

            EntityValidationResult Add(string item, DocumentType type, ReferenceType reference = ReferenceType.Internal, bool showOnSfi = false)
            {
                using (new Principal(1))
                {
                    return service.ValidateBeforeAdd(new Document { Id = "D2", ItemId = item, Name = "Doc", Path = "doc.pdf", DocumentType = type, ReferenceType = reference, ShowOnSfi = showOnSfi });
                }
            }

            Assert.Equal("NonExistentItem", Key(Add(null, DocumentType.Other)));
            Assert.Equal("NonExistentItem", Key(Add("I9", DocumentType.Other)));
            Assert.Equal("OnlyOneDocumentPerTypeAllowed", Key(Add("I1", DocumentType.Drawing)));
            Assert.Equal("ShowOnSfiNotForExternalDocuments", Key(Add("I1", DocumentType.Other, ReferenceType.External, true)));
            Assert.Equal("ExternalDocumentsMustBeOfTypeOther", Key(Add("I1", DocumentType.Image, ReferenceType.External)));
            Assert.False(Add("I1", DocumentType.Other).IsCritical);
        }

        [Fact]
        public void CostAllocationDefinitionNeedsAValueUniqueOnItsLevelAndCustomValuesOnlyOnTextOrListLevels()
        {
            var text = new CostAllocationLevel { Id = "L1", Type = CostAllocationValueType.Text, LevelType = new CostAllocationLevelType { Name = "Project" } };
            var hierarchy = new CostAllocationLevel { Id = "L2", Type = CostAllocationValueType.Hierarchy, LevelType = new CostAllocationLevelType { Name = "Site" } };
            var service = new CostAllocationDefinitionValidationService(
                new InMemoryCostAllocationDefinitionRepository(new CostAllocationDefinition { Id = "A1", LevelId = "L1", Value = "P-100", AllowCustomValue = true }),
                new InMemoryCostAllocationLevelRepository(text, hierarchy), StockEventSource.AdministrationLog);

            EntityValidationResult Add(string level, string value, bool custom = false)
            {
                using (new Principal(1))
                {
                    return service.ValidateBeforeAdd(new CostAllocationDefinition { Id = "A2", LevelId = level, Value = value, AllowCustomValue = custom });
                }
            }

            Assert.Equal("CADefinitionValueMissing", Key(Add("L1", "")));
            Assert.Equal("LinkedCostAllocationStepDoesNotExists", Key(Add("L9", "P-200")));
            Assert.Equal("HasNonUniqueName", Key(Add("L1", "P-100")));
            Assert.Equal("ExistingAllowCustomValueFound", Key(Add("L1", "P-200", true)));
            Assert.Equal("InvalidLevelTypeForAllowCustomValue", Key(Add("L2", "S-1", true)));
            Assert.False(Add("L1", "P-200").IsCritical);
        }

        [Fact]
        public void CostAllocationUnitIsUniquePerDefinitionUnderItsParentAndCanBeUpdatedInPlace()
        {
            var site = new CostAllocationLevel { Id = "L1", SetId = "S1", Order = 1, Type = CostAllocationValueType.HierarchyStep };
            var service = new CostAllocationInstanceValidationService(
                new InMemoryCostAllocationInstanceRepository(new CostAllocationInstance { Id = "U1", DefinitionId = "A1" }),
                new InMemoryCostAllocationDefinitionRepository(new CostAllocationDefinition { Id = "A1", LevelId = "L1", Level = site }),
                new InMemoryCostAllocationLevelRepository(site), StockEventSource.AdministrationLog);

            using (new Principal(1))
            {
                Assert.Equal("CostAllocationUnitAlreadyExistsAtThisLevel", Key(service.ValidateBeforeAdd(new CostAllocationInstance { Id = "U2", DefinitionId = "A1" })));
                Assert.False(service.ValidateBeforeUpdate("U1", new CostAllocationInstance { Id = "U1", DefinitionId = "A1" }).IsCritical);
            }
        }

        [Fact]
        public void CostAllocationUnitsAreCreatedManyFromStoredDefinitions()
        {
            var service = new AdministrationCostAllocationInstanceValidationService(
                new InMemoryCostAllocationInstanceRepository(new CostAllocationInstance { Id = "U1", DefinitionId = "A1" }),
                new InMemoryCostAllocationDefinitionRepository(new CostAllocationDefinition { Id = "A1" }, new CostAllocationDefinition { Id = "A2" }),
                new InMemoryCostAllocationLevelRepository(), StockEventSource.AdministrationLog);

            using (new Principal(1))
            {
                Assert.Null(Key(service.ValidateBeforeCreateMany("U1", new[] { "A2" })));
                Assert.Equal("NotFound", Key(service.ValidateBeforeCreateMany("U1", new[] { "A9" })));
            }
        }

        [Fact]
        public void OneCostAllocationSetStaysWhenABatchDeletesEveryStoredSet()
        {
            var service = new CostAllocationSetValidationService(
                new InMemoryCostAllocationSetRepository(new CostAllocationSet { Id = "S1" }, new CostAllocationSet { Id = "S2" }),
                new InMemoryDeviceRepository(), new InMemoryStockRepository(), StockEventSource.AdministrationLog);

            using (new Principal(1))
            {
                var results = service.ValidateBeforeDeleteMany(new[] { new CostAllocationSet { Id = "S1" }, new CostAllocationSet { Id = "S2" } });
                Assert.Equal(new[] { "CASetOneMustExist", "CASetOneMustExist" }, results.Values.Select(Key));
                Assert.False(service.ValidateBeforeDelete("S1").IsCritical);
            }
        }

        [Fact]
        public void ImportedUserAndGroupNamesMapToTheirIdsAndLogins()
        {
            var client = new AccessControlClientFromMemory
            {
                Users = new[] { new UserProxy { Id = "U1", Name = "ACME\\jdoe", CustomerShortName = "ACME" }, new UserProxy { Id = "U2", Name = "mary", CustomerShortName = "ACME" } },
                Groups = new[] { new UserGroupProxy { Id = "G1", Name = "Workers" } }
            };
            var users = new AccessControlUserIdStore(client);
            var groups = new AccessControlUserGroupIdStore(client);
            users.FillIfRequired();
            groups.FillIfRequired();

            Assert.Equal("U1", users.GetUserId("jdoe"));
            Assert.Equal("jdoe", users.GetUserNameParsed("U1"));
            Assert.Equal("ACME\\mary", users.GetUserName("mary"));
            Assert.Equal("mary", users.GetUserLogin("ACME\\mary"));
            Assert.Null(users.GetUserId("nobody"));
            Assert.Equal("G1", groups.GetUserGroupId("Workers"));
            Assert.Equal("Workers", groups.GetUserGroupName("G1"));
            Assert.Null(groups.GetUserGroupName(" "));
        }
    }
}
