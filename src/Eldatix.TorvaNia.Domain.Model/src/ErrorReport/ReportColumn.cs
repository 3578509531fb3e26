/*
 * Identified, named column that a ReportSection lists in its Columns.
 */
namespace Eldatix.TorvaNia.Domain.Model.ErrorReport
{
    public class ReportColumn
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
