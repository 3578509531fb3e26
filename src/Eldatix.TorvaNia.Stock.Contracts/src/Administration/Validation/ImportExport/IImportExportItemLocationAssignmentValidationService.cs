using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport
{
    /// <summary>
    /// Validates imported rows of ImportExportItemLocationAssignment.
    /// </summary>
    public interface IImportExportItemLocationAssignmentValidationService : IEntityValidationService<ItemLocationAssignment>,
        IManyEntitiesValidationService<ItemLocationAssignment>
    {
    }
}
