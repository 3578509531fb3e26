using System.Collections.Generic;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    /// <summary>
    /// Import results of one module, one entry per entity.
    /// </summary>
    public class ModuleImportResult
    {
        public string ModuleName { get; set; }

        public IList<EntityImportResult> Entities { get; set; } = new List<EntityImportResult>();
    }
}
