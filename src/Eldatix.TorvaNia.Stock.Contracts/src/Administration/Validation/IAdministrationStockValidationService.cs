using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    /// <summary>
    /// Validates the stocks in the administration, with the report of what still refers to stocks that cannot be
    /// deleted (implemented by AdministrationStockValidationService).
    /// </summary>
    public interface IAdministrationStockValidationService : IStockValidationService, IErrorReportService
    {
    }
}
