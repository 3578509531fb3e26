/*
 * Declares building an error report for a set of ids, with a separate validation step over the
 * same ids.
 */
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Domain.Services.Contracts
{
    public interface IErrorReportService
    {
        Report CreateErrorReport(string[] ids);

        EntityValidationResult ValidateBeforeCreateReport(string[] ids);
    }
}
