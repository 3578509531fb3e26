/*
 * One entity's imported rows, identified by module, entity name and type, with each row a
 * dictionary from property path to value with metadata.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services.Contracts;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ImportedEntity
    {
        public string ModuleName { get; set; }

        public string EntityName { get; set; }

        public string EntityType { get; set; }

        public IDictionary<string, ValueWithMeta>[] Data { get; set; }
    }
}
