using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services;
using Eldatix.TorvaNia.Stock.Services.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Services.ImportExport;
using Newtonsoft.Json;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// Export and import of spare-part relations through the program's import/export service, with a file written
    /// and read in the test.
    /// </summary>
    public class ServicesImportExportRelationTests
    {
        [Fact]
        public void SparePartRelationsExportWithItemCodesAndImportFromThem()
        {
            // The relation refers to items by Id. Export and import use ExternalId.
            var items = new InMemoryItemRepository(
                new Item { Id = "I1", InternalId = 11, ExternalId = "PUMP" },
                new Item { Id = "I2", InternalId = 12, ExternalId = "SEAL" },
                new Item { Id = "I3", InternalId = 13, ExternalId = "GASKET" });
            var relations = new InMemorySparePartRelationRepository(
                new SparePartRelation { Id = "R1", ItemId = "I1", SparePartId = "I2", Quantity = 2, Positions = "A" });
            var copier = new ObjectCopier();
            var service = new ImportExportSparePartRelationService(
                new SparePartRelationService(relations, items, copier), new ItemIdStore(items), copier, new NoUnitOfWork());

            // The temporary file is deleted in finally, even when serialization or reading fails.
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ImportExportSparePartRelation row;
            try
            {
                // The file round trip keeps only what JSON serialization writes.
                File.WriteAllText(file, JsonConvert.SerializeObject(service.Get().ToArray()));
                row = JsonConvert.DeserializeObject<ImportExportSparePartRelation[]>(File.ReadAllText(file)).Single();
            }
            finally
            {
                File.Delete(file);
            }

            // Export turns ItemId and SparePartId into the items' external codes.
            Assert.Equal(("PUMP", "SEAL"), (row.ItemExternalId, row.SparePartExternalId));

            // The row comes back as a new relation to another spare part, named by its code only.
            row.Id = null;
            // With the ids cleared, the import must resolve both ends from the codes: PUMP to I1
            // and GASKET to I3.
            row.ItemId = row.SparePartId = null;
            row.SparePartExternalId = "GASKET";
            // Metadata has one entry per imported column.
            var imported = service.SetupInstance(new ImportedInstance
            {
                Instance = row,
                Configuration = new ImportExportSparePartRelationEntityConfiguration(null),
                Metadata = new[] { "ItemExternalId", "SparePartExternalId", "Quantity", "Positions" }
                    .ToDictionary(x => x, x => (IValueWithMeta)new ValueWithMeta()),
            });
            service.Add(imported);

            var added = relations.Items.Single(x => x.Id != "R1");
            // IsType checks the exact type, so the stored object must be a SparePartRelation and
            // not the import row.
            Assert.IsType<SparePartRelation>(added);
            // Both the Id and the InternalId are resolved, 11 and 13, and Quantity 2 is carried
            // over.
            Assert.Equal(("I1", 11, "I3", 13, 2), (added.ItemId, added.ItemInternalId, added.SparePartId, added.SparePartInternalId, added.Quantity));
        }

        private sealed class InMemorySparePartRelationRepository : ServicesInMemoryRepository<SparePartRelation>, ISparePartRelationRepository
        {
            public InMemorySparePartRelationRepository(params SparePartRelation[] items) : base(items) { }
        }
    }
}
