/*
 * Filters an assignment report by arrays of item ids and device ids.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Reports
{
    public sealed class ReportingAssignmentsFilter
    {
        public string[] ItemIds { get; set; }
        public string[] DeviceIds { get; set; }
    }
}
