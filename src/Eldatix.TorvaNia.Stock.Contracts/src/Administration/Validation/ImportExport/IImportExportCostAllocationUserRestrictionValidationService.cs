using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport
{
    /// <summary>
    /// Validates imported rows of ImportExportCostAllocationUserRestriction.
    /// </summary>
    public interface IImportExportCostAllocationUserRestrictionValidationService : IEntityValidationService<ImportExportCostAllocationUserRestriction>
    {
    }
}
