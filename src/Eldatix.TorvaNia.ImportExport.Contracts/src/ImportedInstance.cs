/*
 * Object built from one imported row, with the entity configuration used and the row's values by
 * property path, as ImportInstances fills them.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services.Contracts;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ImportedInstance : IImportedInstance
    {
        public object Instance { get; set; }

        public IEntityConfiguration Configuration { get; set; }

        public IDictionary<string, IValueWithMeta> Metadata { get; set; }
    }
}
