using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport
{
    /// <summary>
    /// Validates imported rows of ImportExportCostAllocationHierarchy.
    /// </summary>
    public interface IImportExportCostAllocationHierarchyValidationService : IEntityValidationService<ImportExportCostAllocationHierarchy>
    {
    }
}
