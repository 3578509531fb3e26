/*
 * Named section of a ReportPage holding its column definitions and its data rows.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model.ErrorReport
{
    public class ReportSection
    {
        public string Name { get; set; }
        public ICollection<ReportColumn> Columns { get; set; }
        public ICollection<ReportRow> Rows { get; set; }
    }
}
