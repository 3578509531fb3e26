/*
 * Identified, named page of a Report, grouping its ReportSection items.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model.ErrorReport
{
    public class ReportPage
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public ICollection<ReportSection> Sections { get; set; }
    }
}
