using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    /// <summary>
    /// Cost-allocation set checks of the administration, with the report of what blocks deleting a set.
    /// </summary>
    public interface IAdministrationCostAllocationSetValidationService : ICostAllocationSetValidationService,
        IManyEntitiesValidationService<ImportExportCostAllocationSet>
    {
        Report CreateErrorReport(string[] ids);

        EntityValidationResult ValidateBeforeCreateReport(string[] ids);
    }
}
