/*
 * Declares turning an error report into a stream for export.
 */
using System.IO;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;

namespace Eldatix.TorvaNia.Domain.Services.Contracts
{
    public interface IErrorReportExporter
    {
        Stream ExportReport(Report errorReport);
    }
}
