/*
 * Returns reporting item assignment views for a filter, with a flag controlling whether
 * translations are populated in the result.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Administration.Reports;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IReportingItemDeviceAssignmentService
    {
        IReadOnlyCollection<ReportingItemAssignmentView> GetReportingItemAssignments(ReportingAssignmentsFilter reportingAssignmentsFilter, bool populateTranslations);
    }
}
